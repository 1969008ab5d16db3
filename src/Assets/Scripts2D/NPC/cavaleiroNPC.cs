/*
 * Knight NPC that moves out of the way once. ActiveNPC plays rise and fly animations, moves the
 * object to the given target, records that in AppPrefs and hides the object. On later runs the
 * saved flag makes it jump straight to the target and hide. The A* graph is rescanned in both
 * cases.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class cavaleiroNPC : baseNPC
{
    BoxCollider2D boxCollider;
    public float speed;
    bool canMove;
    Transform direction;
    public GameObject blockParede;
    public int endPos;

    protected override void Init()
    {
        base.Init();
        boxCollider = GetComponent<BoxCollider2D>();
    }

    public IEnumerator ActiveNPC(Transform npcDirection)
    {
        if (init == false)
        {
            Init();
        }

        direction = npcDirection;
        // The flag is keyed by object name, so two knights with the same name share it.
        if (AppPrefs.GetInt(name + "_posNPC_") != 1)
        {
            direction = npcDirection;

            WaitForSeconds waitSecond = new WaitForSeconds(1f);
            WaitForEndOfFrame waitFrame = new WaitForEndOfFrame();

            boxCollider.enabled = true;
            canMove = true;


            if (anim)
            {
                anim.SetTrigger("sobe");
            }

            yield return waitSecond;

            if (anim)
            {
                anim.SetTrigger("voa");
            }

            while (anim && anim.GetCurrentAnimatorStateInfo(0).IsName("voa") == false)
            {
                yield return waitFrame;
            }

            while (Vector2.Distance(transform.position, direction.position) > 1f)
            {
                yield return waitFrame;
                Debug.Log(direction.localPosition);

                // Moves speed units per second: with speed 2 and a 0.02 s frame that is 0.04 units
                // per frame. The loop stops within 1 unit of the target.
                transform.position = Vector2.MoveTowards(transform.position, direction.position, Time.deltaTime * speed);
            }

            endPos = 1;
            AppPrefs.SetInt(name + "_posNPC_", 1);
            gameObject.SetActive(false);

        }
        else
        {

            transform.position = direction.position;
            gameObject.SetActive(false);

        }

        AstarPath.active.Scan();
    }

}
