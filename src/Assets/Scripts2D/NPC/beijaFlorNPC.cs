/*
 * Hummingbird NPC that counts time on Resume and then plays its action animation by chance, and
 * that leaves once the lock's object is placed.
 */
using UnityEngine;

public class beijaFlorNPC : baseNPC
{
    protected override void Resume()
    {
        if (time < timerAnim)
        {
            time += Time.deltaTime;
        }
        else
        {
            // Gives an integer from 0 to 9, so 5 to 9 trigger acao: half the time.
            int rand = Random.Range(0, 10);
            Debug.Log(rand);

            if(rand > 4)
            {
                anim.SetTrigger("acao");
            }
            time = 0;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "cadeado" && cadeadoClass.hasPlacedObject)
        {
            anim.SetTrigger("embora");
            collision.gameObject.SetActive(false);
            GetComponent<BoxCollider2D>().enabled = false;
            enabled = false;
        }
    }
}
