/*
 * Moves an NPC along an A* path to a target, then freezes it and saves its position. ActiveNPC
 * switches on the pathfinding parts, waits until the graph links the NPC and the target, starts
 * the search and hands off to WaitPathComplete. WaitPathComplete stops movement, rescans the graph
 * and saves posLocal. While enabled, the component follows the GameMaster Pause and Resume events:
 * Pause freezes the animator and movement, and Resume restarts them and updates the sorting layer,
 * walking direction and talk animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class npcController : MonoBehaviour
{
    GameMaster gm;
    SpriteRenderer spriteRenderer;
    public Vector3 posLocal;
    AILerp_Modify lerp_Modify;
    AIDestinationSetter destinationSetter;
    Seeker seeker;
    public Vector2 lastPos;
    public Vector2 delta;
    [SerializeField] public Animator anim;

    BoxCollider2D boxCollider;
    Transform direction;
    bool canMove;

    public float angle;

    public bool otherAnimation;

    public Tips tips;

    private bool init;

    /// <summary>
    /// Caches components. It is called lazily from each entry point because OnEnable runs before
    /// Start and already needs gm.
    /// </summary>
    void Init()
    {
        gm = GameMaster.Instance;
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        lerp_Modify = GetComponent<AILerp_Modify>();
        destinationSetter = GetComponent<AIDestinationSetter>();
        seeker = GetComponent<Seeker>();
        boxCollider = GetComponent<BoxCollider2D>();
        if (!tips) { tips = GetComponent<Tips>(); }
        if (!anim) { anim = GetComponentInChildren<Animator>(); }
        init = true;
    }

    void Start()
    {
        if (init == false) { Init(); }
    }

    void OnEnable()
    {
        if (init == false){ Init(); }
        gm.Resume += Resume;
        gm.Pause += Pause;
    }

    void OnDisable()
    {
        if (gm)
        {
            gm.Resume -= Resume;
            gm.Pause -= Pause;
        }
    }

    public IEnumerator ActiveNPC(Transform npcDirection)
    {
        if (init == false) { Init(); }

        direction = npcDirection;
        
        WaitForSeconds waitSecond = new WaitForSeconds(1);
        WaitForEndOfFrame waitFrame = new WaitForEndOfFrame();

        destinationSetter.target = npcDirection;

        boxCollider.enabled = true;


        //npc nao chegando a direção desejada
        destinationSetter.enabled = true;
        seeker.enabled = true;
        lerp_Modify.enabled = true;

        // Polls once a frame until the graph connects the nearest nodes of the NPC and the target;
        // if no connection ever exists, the coroutine keeps waiting.
        while(Reachable() == false)
        {
            yield return waitFrame;
        }

        lerp_Modify.SearchPath();

        canMove = true;

        if (anim)
        {
            anim.SetBool("moving", canMove);
        }



        yield return waitSecond;

        StartCoroutine(WaitPathComplete());

        
    }

    bool Reachable()
    {
        GraphNode startNode;
        var info = AstarPath.active.GetNearest(transform.position, NNConstraint.Default);
        startNode = info.node;

        GraphNode endPartyPoint = AstarPath.active.GetNearest(direction.transform.position, NNConstraint.Default).node;

        return PathUtilities.IsPathPossible(startNode, endPartyPoint);
    }

    public IEnumerator WaitPathComplete()
    {
        WaitForEndOfFrame waitFrame = new WaitForEndOfFrame();

        while (destinationSetter.ai.reachedEndOfPath == false)
        {
            yield return waitFrame;
            if (anim != null) anim.SetBool("moving", canMove);
            Debug.Log("waiting");
        }

        lerp_Modify.enabled = false;
        canMove = false;

        if (anim != null)
        {
            anim.SetBool("moving", canMove);

            // otherAnimation is set while inside a CadeadoClass trigger, so the extra animation
            // plays only if the NPC stops there.
            if (otherAnimation)
            {
                anim.SetTrigger("otherAnim");
            }
        }

        // Rescans the graph once the NPC has stopped, then stores and saves its local position.
        AstarPath.active.Scan();
        Debug.Log("complete");

        posLocal = transform.localPosition;

        Save();
    }

    void Resume()
    {
        if (anim != null)
        {
            Vector3 playerPos = GameMaster.Instance.activatedPlayer.transform.position;
            // When the player is higher than the NPC, the NPC uses the npc sorting layer;
            // otherwise it uses the player layer.
            if (playerPos.y > transform.position.y)
            {
                spriteRenderer.sortingLayerName = "npc";
            }
            else
            {

                spriteRenderer.sortingLayerName = "player";
            }


            // A zero speed means Pause ran, so the first Resume after it restarts animation and
            // movement.
            if (anim.speed <= 0)
            {
                anim.speed = 1;
                lerp_Modify.canMove = true;
            }

            if (anim.GetBool("moving"))
            {
                delta = (Vector2)transform.position - lastPos;
                lastPos = transform.position;

                // Converts the heading to degrees shifted into 0 to 360. Moving right (1,0) gives
                // 0+180 = 180; moving left gives 360, up 270 and down 90. lastPos is only updated
                // while moving.
                angle = Mathf.Atan2(delta.y, delta.x) * 180 / Mathf.PI + 180;
                anim.SetFloat("direction", angle);
            }

            if(tips != null)
            {
                anim.SetBool("talk", tips.balao.enabled);
            }
        }
    }

    void Pause()
    {
        if(init == false){ Init(); }

        if (anim != null)
        {
            anim.speed = 0;
            lerp_Modify.canMove = false;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.GetComponent<CadeadoClass>())
        {
            otherAnimation = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.GetComponent<CadeadoClass>())
        {
            otherAnimation = false;
            if (anim != null)
            {
                anim.ResetTrigger("otherAnim");
            }
        }
    }

    void Save()
    {
        // The position is stored under name + _posNPC_, plus an entry whose key and value are both
        // the name.
        AppPrefs.SetPosition(name + "_posNPC_", posLocal);
        AppPrefs.SetString(name, name);
    }

    /// <summary>
    /// Only applies posLocal. Nothing here reads the saved entry, so posLocal must already hold the
    /// position to restore.
    /// </summary>
    public void Load()
    {
        if (init == false)
        {
            Init();
        }

        transform.localPosition = posLocal;
    }
}
