/*
 * An ally character that fights BossMedieval through the state methods inherited from BossClass,
 * using A* pathing via AIDestinationSetter. After her arrival animation she walks to the boss and
 * attacks, which calls the boss's Hit, and then retreats to a waypoint. She then follows the
 * waypoint loop until a "dynamic" object stuns her or the boss dies. When the boss is dead she
 * walks to the player and runs EndAnimation. That coroutine restores player control, opens the
 * scene's gate and items, saves a flag and deactivates her.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class ClariceAI : BossClass
{
    public List<Transform> waypoints;
    public Transform defaultWaypoint;
    /// <summary>
    /// Waypoint count cached in Awake. The wrap checks below read waypoints.Count directly.
    /// </summary>
    protected int qntidadeWay;
    public int wayGoing = 0;
    public Vector2 lastPos, delta;
    public float angle;
    public Transform bossMedieval;
    public BossMedieval bmClass;
    public CircleCollider2D col2d;
    AIDestinationSetter aiDestination;
    /// <summary>
    /// coliderStatus is the wanted collider state. MoveState copies it onto col2d every call, and
    /// DisableCollider turns it back on after the stun delay.
    /// </summary>
    public bool start, coliderStatus, closeToBoss;
    public GameObject portao, desactive, triggerCamera;
    public BossMedievalTrigger bossMedievalTrigger;
    /// <summary>
    /// Set once the arrival animation plays. While it is set, the first retreat from IdleState goes
    /// to defaultWaypoint instead of the waypoint list. SearchNearWaypoint clears it.
    /// </summary>
    bool begin;
    SpriteRenderer sprite;
    protected override void Awake()
    {
        base.Awake();
        anim = GetComponentInChildren<Animator>();
        qntidadeWay = waypoints.Count;
        aiDestination = GetComponent<AIDestinationSetter>();
        seeker = GetComponent<Seeker>();
        col2d = GetComponentInChildren<CircleCollider2D>();
        sprite = GetComponentInChildren<SpriteRenderer>();
    }
    protected override void StartState()
    {
        // Waits on the animator. Reaching "Chegada" shows the sprite and sets begin, and a later
        // "Idle" with begin set starts the attack.
        AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo(0);

        if (stateInfo.IsName("Idle") && begin)
        {
            stateAtual = StateBoss.Atk;
        }
        else if (anim.GetCurrentAnimatorStateInfo(0).IsName("Chegada"))
        {
            GetComponentInChildren<SpriteRenderer>().enabled = true;
            begin = true;
        }
    }

    protected override void AtkState()
    {
        // The first attack call finds the boss by its "boss" tag and caches BossMedieval. start
        // stays true until a retreat arrives.
        if (!start)
        {
            bossMedieval = GameObject.FindGameObjectWithTag("boss").transform;
            bmClass = bossMedieval.GetComponent<BossMedieval>();
            start = true;
            moving = false;
        }

        if (!moving)
        {
            aiDestination.ai.destination = bossMedieval.position;
            StartCoroutine(FindPath(bossMedieval.transform));
        }

        // Between 0.1 and 2 units of remaining path she stops and attacks. HitState then does the
        // actual damage on the next state update.
        if (aiDestination.ai.remainingDistance > .1f && moving)
        {
            anim.SetBool("moving", true);
            if (aiDestination.ai.remainingDistance > 2)
            {
                DetermineDirection();
            }
            else
            {
                moving = false;
                anim.SetTrigger("attack");
                stateAtual = StateBoss.Hit;
            }
        }
    }

    protected override void IdleState()
    {
        if (start)
        {
            AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo(0);

            // Re-pathing is held off while the Attack or Movimento animation plays, so the retreat
            // starts only after the attack finishes.
            if (!stateInfo.IsName("Attack") && !anim.GetCurrentAnimatorStateInfo(0).IsName("Movimento"))
            {
                if (!moving)
                {
                    if (!begin)
                    {
                        aiDestination.ai.destination = waypoints[wayGoing].position;
                        StartCoroutine(FindPath(waypoints[wayGoing]));
                    }
                    else
                    {
                        aiDestination.ai.destination = defaultWaypoint.position;
                        StartCoroutine(FindPath(defaultWaypoint));
                    }

                    aiDestination.ai.onSearchPath.Invoke();
                }

                anim.SetBool("moving", false);

                // Arrival at the retreat point stuns her and clears start. The next step depends
                // on the boss: if it still lives she returns to the waypoint loop, and if it is
                // dead she plays victory and moves to Dead.
                if (aiDestination.ai.remainingDistance < .1f && moving)
                {
                    moving = false;
                    anim.SetTrigger("stun");
                    start = false;

                    if (bmClass.stateAtual != StateBoss.Dead)
                    {
                        StartCoroutine(SearchNearWaypoint());
                    }
                    else
                    {
                        anim.SetBool("vitoria", true);
                        stateAtual = StateBoss.Dead;
                    }
                }
            }
        }
    }

    IEnumerator SearchNearWaypoint()
    {
        yield return new WaitForSeconds(1);

        if (bmClass.stateAtual != StateBoss.Dead)
        {
            // The wrap also sets start, which lets IdleState drive movement again.
            if (wayGoing >= waypoints.Count)
            {
                wayGoing = 0;
                start = true;
            }

            moving = false;
            aiDestination.ai.destination = waypoints[wayGoing].position;
            aiDestination.ai.onSearchPath.Invoke();
            StartCoroutine(FindPath(waypoints[wayGoing]));
            stateAtual = StateBoss.Move;


            // Waits until the path request has set moving. Only then does the boss get her
            // waypoint index and leave invincibility, so both start moving together.
            while (!moving)
            {
                yield return new WaitForEndOfFrame();
            }

            bmClass.wayGoing = wayGoing;

            // A negative index maps to the boss's last waypoint.
            if (bmClass.wayGoing < 0)
            {
                bmClass.wayGoing = bmClass.waypoints.Count - 1;
            }

            StartCoroutine(bmClass.DisableInvincible());

            if (begin)
            {
                begin = false;
            }

            bmClass.stateAtual = StateBoss.Move;
        }
    }

    protected override void MoveState()
    {
        // The collider follows coliderStatus on every call. After a stun it stays disabled until
        // DisableCollider sets coliderStatus back to true.
        col2d.isTrigger = coliderStatus;
        col2d.enabled = coliderStatus;
        if (!moving)
        {
            aiDestination.ai.destination = waypoints[wayGoing].position;
            aiDestination.ai.onSearchPath.Invoke();
            StartCoroutine(FindPath(waypoints[wayGoing]));
        }

        if (aiDestination.ai.remainingDistance > .1f && moving)
        {
            anim.SetBool("moving", true);
            DetermineDirection();
            if (closeToBoss)
            {
                // Speed below 5 marks the first call after closeToBoss was set, so wayGoing skips
                // ahead only once. For example, at 2.6 it increments and jumps to 5.2, and later
                // calls skip the increment.
                if (lerp_Modify.speed < 5)
                {
                    wayGoing++;
                }

                lerp_Modify.speed = 5.2f;
            }
        }
        else if (aiDestination.ai.reachedEndOfPath && moving)
        {
            moving = false;
            if (closeToBoss)
            {
                closeToBoss = false;
                lerp_Modify.speed = 2.6f;
            }
            wayGoing++;
        }

        // Keeps wayGoing inside the list. With 4 waypoints, index 4 becomes 0.
        if (wayGoing >= waypoints.Count)
        {
            wayGoing = 0;
        }
    }
    void DetermineDirection()
    {
        if (anim.GetBool("moving"))
        {

            // Heading comes from movement since the last call, not from the path. lastPos updates
            // only while the animator reports moving.
            delta = (Vector2)transform.position - lastPos;
            lastPos = (Vector2)transform.position;
            // Adding 180 shifts atan2 into 0 to 360. Moving right gives 180, so there is no flip.
            // Moving left gives 360, which is above 292, so the sprite flips. Angles from 67 to
            // 292 keep the default facing.
            angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg + 180;
            anim.SetFloat("direction", angle);

            if (angle > 0 && angle < 67 || angle > 292)
            {
                anim.gameObject.GetComponent<SpriteRenderer>().flipX = true;
            }
            else
            {
                anim.gameObject.GetComponent<SpriteRenderer>().flipX = false;
            }

        }
    }
    protected override void HitState()
    {
        // Re-enables the collider, applies one hit to the boss, then stuns her and drops to Idle
        // so the retreat logic runs.
        col2d.enabled = true;

        anim.SetBool("moving", false);
        bmClass.Hit();
        moving = false;
        start = true;
        anim.SetTrigger("stun");
        stateAtual = StateBoss.Idle;
    }
    protected override void DeadState()
    {
        // Clears any pending attack trigger so the walk to the player is not interrupted.
        anim.ResetTrigger("attack");
        if (!moving)
        {
            aiDestination.ai.destination = playerTimo.transform.position;
            aiDestination.ai.onSearchPath.Invoke();
        }

        // distPoint is inherited from BossClass. Inside 2 units of remaining path she halts, with
        // speed set to 0, and the ending sequence starts.
        if (distPoint > 0.5f && moving)
        {
            anim.SetBool("moving", true);
            if (aiDestination.ai.remainingDistance > 2)
            {
                DetermineDirection();
            }
            else
            {
                moving = false;
                anim.SetBool("moving", false);
                aiDestination.aiLerp.speed = 0;
                StartCoroutine(EndAnimation());
            }
        }

        // Once the victory animation plays and the boss object is inactive, she clears vitoria and
        // paths to the player.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("Vitoria") && bossMedieval.gameObject.activeSelf == false)
        {
            anim.SetBool("vitoria", false);
            if (gameObject.activeSelf)
            {
                StartCoroutine(FindPath(playerTimo.transform));
            }
        }
    }
    IEnumerator EndAnimation()
    {
        // The first part releases the player from the grade pose. After 2 seconds control, the
        // character switch button and the scene's lock, gate, books and keys are restored. After
        // 1.5 more seconds the lock's FocusPoint is enabled and the "_clarice_" flag is saved.
        gm.playerTimo.GetComponent<PlayerController>().anim.SetBool("grade", false);
        gm.playerTimo.GetComponent<PlayerController>().anim.SetTrigger("gradeEnd");
        yield return new WaitForSeconds(2f);
        gm.targetPlayer.SetActive(true);
        gm.changeCharacter.gameObject.SetActive(true);
        gm.changeCharacter.enabled = true;
        gm.changeCharacter.transform.Find("BT_Pers_Clarice").gameObject.SetActive(true);
        gm.events.changeScene = false;
        gm.playerTimo.GetComponent<PlayerController>().anim.SetBool("cantMove", false);
        StartCoroutine(bossMedievalTrigger.botãoBoss.GetComponent<CadeadoClass>().UnlockItens());
        bossMedievalTrigger.botãoBoss.GetComponent<Animator>().SetTrigger("desativa");
        portao.GetComponent<PassagemTrigger>().MoveBlock();
        sprite.enabled = false;
        triggerCamera.SetActive(true);
        bossMedievalTrigger.btLivros.enabled = true;
        bossMedievalTrigger.pnChaves.SetActive(true);
        yield return new WaitForSeconds(1.5f);
        bossMedievalTrigger.botãoBoss.GetComponent<FocusPoint>().enabled = true;
        desactive.SetActive(false);
        AppPrefs.SetInt("_clarice_", 1);
        // Deactivating the object stops this coroutine at its next yield. No yield follows, so the
        // tutorial call below still runs.
        gameObject.SetActive(false);
        gm.events.CallTutorial("txt_game_tutorial_4");
    }

    public IEnumerator DisableCollider()
    {
        // Stun length: after 4 seconds coliderStatus turns true, and MoveState then re-enables the
        // collider.
        yield return new WaitForSeconds(4);
        coliderStatus = true;
    }

    public void CheckPosVaso(Vector3 pos)
    {
        Vector3 screenPos = GameMaster.Instance.cam.WorldToScreenPoint(pos);
        // Compares against half the screen width in integer pixels, so a width of 1080 splits at
        // 540. The left side is applied only while the player is presoGrade. The right side is
        // applied regardless, and a point exactly on the split changes nothing.
        if (screenPos.x < Screen.width / 2)
        {
            if (playerTimo.GetComponent<PlayerController>().presoGrade)
            {
                playerTimo.GetComponent<PlayerController>().anim.SetBool("gradeEsquerda", true);
                playerTimo.GetComponent<PlayerController>().anim.SetBool("gradeDireita", false);
            }
        }
        else if (screenPos.x > Screen.width / 2)
        {
            playerTimo.GetComponent<PlayerController>().anim.SetBool("gradeEsquerda", false);
            playerTimo.GetComponent<PlayerController>().anim.SetBool("gradeDireita", true);
        }
    }


    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Rescans the A* graph on every trigger entry, whatever the tag.
        AstarPath.active.Scan();
        if (collision.tag == "boss")
        {
            if (bmClass.stateAtual != StateBoss.Hit && bmClass.stateAtual == StateBoss.Atk)
            {
            }
        }

        // A "dynamic" object stuns her outside the attack state while her collider is active. Her
        // collider switches off, she stops, the 4-second re-enable starts and the player's grade
        // side is set. The boss also becomes invincible until SearchNearWaypoint calls
        // DisableInvincible.
        if (collision.tag == "dynamic" && stateAtual != StateBoss.Atk && coliderStatus)
        {
            coliderStatus = false;
            col2d.isTrigger = coliderStatus;
            col2d.enabled = coliderStatus;
            moving = false;
            StartCoroutine(DisableCollider());
            CheckPosVaso(collision.transform.position);
            bmClass.invicible = true;
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.tag == "boss")
        {
            if (bmClass.stateAtual != StateBoss.Hit && bmClass.stateAtual == StateBoss.Atk)
            {
            }
        }
    }
}
