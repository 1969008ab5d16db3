/*
 * Drives a boss that walks a loop of waypoints beside a companion boss, Clarice, using A*
 * pathfinding agents, and fills in the state handlers of BossClass. It first chases the player and
 * attacks. In the move state it follows its own waypoint list, syncing its index and speed to
 * Clarice's agents, and it can be hit only while Clarice's collider status is true. Each Hit
 * lowers health and lets one more vase activate. At zero health Death runs twice: first to send
 * the boss to deathWaypoint, then, on arrival, to deactivate it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class BossMedieval : BossClass {

    protected int qntidadeWay;
    public float minDistClarice = 1f;

    public List<Transform> waypoints;
    public List<GameObject> vasos;

    public Transform deathWaypoint;
    public int wayGoing;

    public float angle;
    public Vector2 lastPos;
    public Vector2 delta;

    public Transform clariceTransform;
    public BossClass bossClassClarice;
    public ClariceAI clariceAI;

    public bool invicible;
    private bool endPhase;
    private bool actvVasos;
    private int valueVasos;    
    private bool waiting;

    private BoxCollider2D boxCollider;
    private AIDestinationSetter aiDestination;
    private AILerp_Modify aILerp_Modify;

    /// <summary>
    /// Separate agent whose remaining distance MoveState reads to tune this boss's speed; its path
    /// is searched again each time a new waypoint leg starts.
    /// </summary>
    [SerializeField]
    private AIDestinationSetter aiDestinationClarissePos;

    protected override void Awake()
    {
        base.Awake();

        // Four Hit calls bring health to zero, which HitState turns into the death sequence.
        health = 4;
        qntidadeWay = waypoints.Count;
        clariceTransform = bossClassClarice.transform;
        clariceAI = clariceTransform.GetComponent<ClariceAI>();
        boxCollider = GetComponent<BoxCollider2D>();
        aiDestination = GetComponent<AIDestinationSetter>();
        aILerp_Modify = GetComponent<AILerp_Modify>();
    }

    protected override void StartState()
    {
        // While not moving, the destination is aimed at the player again on every call. Once
        // moving, the attack fires when fewer than 2 units remain: path search is frozen so the
        // agent holds position, and Clarice's object is switched on.
        if (!moving)
        {
            aiDestination.ai.destination = playerTimo.transform.position;
            StartCoroutine(FindPath(playerTimo.transform));
            aiDestination.ai.onSearchPath();
        }

        if (moving)
        {
            anim.SetBool("moving", true);
            DetermineDirection();

            if (aiDestination.ai.remainingDistance < 2f)
            {
                aiDestination.ai.isStopped = true;
                aiDestination.ai.canSearch = false;

                anim.SetTrigger("attack");
                stateAtual = StateBoss.Atk;
                bossClassClarice.gameObject.SetActive(true);

                moving = false;
            }
        }
    }

    protected override void IdleState()
    {
        // The waiting flag keeps repeated IdleState calls from stacking WaitSomeSeconds
        // coroutines; only the non-final branch clears it.
        if (!waiting)
        {
            waiting = true;
            StartCoroutine(WaitSomeSeconds());
        }
    }

    IEnumerator WaitSomeSeconds()
    {
        anim.SetBool("moving", false);

        if (!endPhase)
        {
            yield return new WaitForSeconds(1);
            waiting = false;
            stateAtual = StateBoss.Move;
        }
        else
        {
            // In the end phase Death calls this after the dead trigger: pathing resumes, speed
            // rises by 3, and the moving animator flag lets DeadState route to deathWaypoint.
            yield return new WaitForSeconds(1);

            aiDestination.ai.isStopped = false;
            aiDestination.ai.canSearch = true;

            GetComponent<AILerp_Modify>().speed += 3;
            anim.SetBool("moving", true);
        }
    }

    public IEnumerator DisableInvincible()
    {
        yield return new WaitForSeconds(4);
        invicible = false;
    }

    void AtivaVasos()
    {
        // Vases are enabled one per call in list order; once all are used, only the player's
        // animator flag is set. Hit clears actvVasos, so each hit allows one more vase.
        if (valueVasos < vasos.Count)
        {
            vasos[valueVasos].SetActive(true);
            vasos[valueVasos].GetComponent<Animator>().SetTrigger("ativa");
            valueVasos++;
        }

        playerTimo.GetComponent<PlayerController>().anim.SetBool("gradeEsquerda", true);
        actvVasos = true;
    }

    protected override void MoveState()
    {
        if (wayGoing >= waypoints.Count)
        {
            wayGoing = 0;
        }

        if (!actvVasos)
        {
            AtivaVasos();
        }

        // The box collider follows Clarice's collider status on every call, so hits only register
        // while it is true.
        invicible = !clariceAI.coliderStatus;
        boxCollider.enabled = !invicible;

        if (!moving)
        {
            aiDestination.ai.isStopped = false;
            aiDestination.ai.canSearch = true;

            aiDestination.ai.destination = waypoints[wayGoing].position;
            aiDestination.ai.onSearchPath();
            StartCoroutine(FindPath(waypoints[wayGoing]));

            aiDestinationClarissePos.ai.onSearchPath();
        }

        if (aiDestination.ai.remainingDistance > 0.1f && moving)
        {
            anim.SetBool("moving", true);
            DetermineDirection();

            Debug.Log("moving state " + aiDestinationClarissePos.ai.remainingDistance);

            // Speed moves by 0.001 per call: down while Clarice's agent is nearer than
            // minDistClarice and speed is above 3, and up while it is farther and speed is below
            // 3.25. These nudges keep speed roughly within 3 to 3.25.
            if (aiDestinationClarissePos.ai.remainingDistance < minDistClarice)
            {
                if(aILerp_Modify.speed > 3f)
                {
                    aILerp_Modify.speed -= 0.001f;
                }
            }
            else if(aiDestinationClarissePos.ai.remainingDistance >= minDistClarice && aILerp_Modify.speed < 3.25f)
            {
                aILerp_Modify.speed += 0.001f;
            }
        }
        else if (aiDestination.ai.reachedEndOfPath && moving)
        {
            Debug.Log("fim caminho clarice");
            moving = false;
            wayGoing++;

            // The next leg comes from Clarice's index minus one and is then wrapped. For example,
            // Clarice at 3 gives 2, and Clarice at 0 gives -1, which becomes 0.
            if(wayGoing != clariceAI.wayGoing-1)
            {
                wayGoing = clariceAI.wayGoing - 1;
            }

            if (wayGoing >= waypoints.Count || wayGoing < 0)
                wayGoing = 0;
        }
    }

    void DetermineDirection()
    {
        if (anim.GetBool("moving"))
        {
            delta = (Vector2)transform.position - lastPos;
            lastPos = (Vector2)transform.position;
            // Adding 180 maps the last frame's heading into 0..360: rightward motion gives 180,
            // and leftward gives near 0 or 360. Angles in (0, 67) or above 292 flip the sprite,
            // and zero movement gives 180, which does not flip.
            angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg + 180;

            anim.SetFloat("direction", angle);

            if (angle > 0 && angle < 67 || angle > 292)
                anim.gameObject.GetComponent<SpriteRenderer>().flipX = true;
            else
                anim.gameObject.GetComponent<SpriteRenderer>().flipX = false;
        }
    }

    public override void Hit()
    {
        Debug.Log("hit clarice");
        // Only Hit lowers health; OnTriggerEnter2D sets the Hit state without touching it.
        health--;
        anim.SetTrigger("hit");
        boxCollider.enabled = false;
        invicible = true;
        stateAtual = StateBoss.Hit;
        actvVasos = false;
    }

    protected override void HitState()
    {
        aiDestination.ai.isStopped = true;
        aiDestination.ai.canSearch = false;

        anim.SetBool("moving", false);

        moving = false;

        Debug.Log("hit state " + aiDestinationClarissePos.ai.remainingDistance);

        // endPhase stops later HitState calls from starting Death again.
        if (health <= 0 && !endPhase)
        {
            endPhase = true;
            StartCoroutine(Death());
        }
    }

    IEnumerator Death()
    {
        // On the first pass, with endPhase true, this waits out the Hit clip, fires dead and
        // resumes walking through WaitSomeSeconds. DeadState clears endPhase on arrival and calls
        // Death again, which waits for the Death clip and then deactivates the boss. If no clip
        // name matches, the wait is 0 seconds.
        AnimationClip[] clips = anim.runtimeAnimatorController.animationClips;
        float clipTime = 0f;

        foreach (AnimationClip c in clips)
        {
            if (endPhase)
            {
                if (c.name == "Hit")
                    clipTime = c.length;
            }
            else
            {
                if (c.name == "Death")
                    clipTime = c.length;
            }
        }

        yield return new WaitForSeconds(clipTime);

        if (endPhase)
        {
            anim.gameObject.GetComponent<SpriteRenderer>().flipX = false;
            anim.SetTrigger("dead");
            StartCoroutine(WaitSomeSeconds());
            stateAtual = StateBoss.Dead;
        }
        else
            gameObject.SetActive(false);
    }

    protected override void DeadState()
    {
        // Aims at deathWaypoint again on every call while the moving animator flag is on.
        if (endPhase && anim.GetBool("moving"))
        {
            aiDestination.ai.destination = deathWaypoint.position;
            aiDestination.ai.onSearchPath();
            StartCoroutine(FindPath(deathWaypoint));

            if (aiDestination.ai.reachedEndOfPath && moving)
            {
                aiDestination.ai.isStopped = true;
                aiDestination.ai.canSearch = false;

                endPhase = false;
                StartCoroutine(Death());
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "dynamic")
        {
            // A "dynamic" trigger disables its parent object, stuns this boss and sets Clarice to
            // Atk, unless this boss's state is Null.
            if (stateAtual != StateBoss.Null)
            {
                Debug.Log("hit" + bossClassClarice.stateAtual);

                collision.transform.parent.gameObject.SetActive(false);
                stateAtual = StateBoss.Hit;
                anim.SetTrigger("stun");
                bossClassClarice.stateAtual = StateBoss.Atk;
            }
        }
    }
}
