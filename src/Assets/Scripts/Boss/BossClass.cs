/*
 * Base behaviour for the bosses: a small state machine that runs the method for stateAtual once
 * per unpaused frame through GameMaster's Resume event, with each state an empty virtual method
 * for a boss subclass to fill in. Hit lowers health and switches to the Hit state. FindPath asks
 * the Seeker for a path to a target, and a path without error sets moving and stores the path
 * length in distPoint.
 */
using System.Collections;
using UnityEngine;
using Pathfinding;

public enum StateBoss { Null, Start, Idle, Move, Atk, Hit, Dead }

public class BossClass : MonoBehaviour
{
    /// <summary>
    /// Null has no case in Resume, so a boss left in Null does nothing each frame.
    /// </summary>
    public StateBoss stateAtual = StateBoss.Start;
    public int health;
    public float speed;

    protected Animator anim;
    protected bool moving;
    protected float distPoint;
    protected GameObject playerTimo;
    protected GameMaster gm;
    protected Seeker seeker;
    protected AILerp_Modify lerp_Modify;

    /// <summary>
    /// Overrides must call base.Awake, or anim, seeker and lerp_Modify stay null.
    /// </summary>
    protected virtual void Awake()
    {
        anim = GetComponentInChildren<Animator>();
        seeker = GetComponent<Seeker>();
        lerp_Modify = GetComponent<AILerp_Modify>();
    }

    void OnEnable()
    {
        gm = GameMaster.Instance;
        playerTimo = gm.playerTimo;
        gm.Resume += Resume;
    }

    void OnDisable()
    {
        if (gm)
        {
            gm.Resume -= Resume;
        }
    }

    //Roda o estado atual do boss a cada frame do jogo (parado no pause)
    void Resume()
    {
        switch (stateAtual)
        {
            case StateBoss.Start:
                StartState();
                break;
            case StateBoss.Idle:
                IdleState();
                break;
            case StateBoss.Move:
                MoveState();
                break;
            case StateBoss.Atk:
                AtkState();
                break;
            case StateBoss.Hit:
                HitState();
                break;
            case StateBoss.Dead:
                DeadState();
                break;
        }
    }

    protected virtual void StartState() { }

    protected virtual void IdleState() { }

    protected virtual void MoveState() { }

    protected virtual void AtkState() { }

    protected virtual void HitState() { }

    protected virtual void DeadState() { }

    public virtual void Hit()
    {
        // Health is not checked against zero here; any move to Dead has to come from the state
        // code.
        health--;
        stateAtual = StateBoss.Hit;
    }

    //Pede ao seeker um caminho ate o alvo; quando ha caminho, o boss pode se mover (moving)
    protected IEnumerator FindPath(Transform target)
    {
        Path path = seeker.StartPath(transform.position, target.position, OnPathComplete);
        yield return StartCoroutine(path.WaitForPath());
    }

    void OnPathComplete(Path p)
    {
        if (p.error)
        {
            Debug.Log("erro" + name);
        }
        else
        {
            distPoint = p.GetTotalLength();
            moving = true;
        }
    }
}
