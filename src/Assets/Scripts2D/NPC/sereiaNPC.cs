/*
 * Mermaid NPC whose Resume adds two things to the base talk logic: a crown state set once after
 * the lock's object is placed, and a random action every timerAnim seconds.
 */
using UnityEngine;

public class sereiaNPC : baseNPC
{
    protected override void Resume()
    {
        base.Resume();

        if (cadeadoClass.hasPlacedObject && anim.GetBool("coroa") == false)
        {
            tips.enabled = false;

            anim.SetBool("coroa", true);
        }

        if (time < timerAnim)
        {
            time += Time.deltaTime;
        }
        else
        {
            // Yields 0 or 1, so acao fires half the time.
            int rand = Random.Range(0, 2);
            Debug.Log(rand);

            if(rand == 1)
            {
                anim.SetTrigger("acao");
            }
            time = 0;
        }
    }
}
