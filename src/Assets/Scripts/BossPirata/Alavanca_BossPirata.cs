/*
 * Moves a statue to the next of a fixed list of positions and rotates a lever to match, when
 * MoveStatue is called while the active player is near enough. The player distance is cached by
 * the Resume handler, which is subscribed to GameMaster, and MoveStatue reads that cached value.
 * Each move replaces any earlier tweens and advances point in a cycle. Once the statue holds its
 * placed object, the move hands control to BossPirataTrigger to start the boss fight.
 */
using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using UnityEngine.PlayerLoop;

public class Alavanca_BossPirata : MonoBehaviour
{
    public NightTween.EaseType ease;

    /// <summary>
    /// Tween objects from the last move. They are destroyed and cleared before a new move, so two
    /// tweens never drive the statue or lever at once.
    /// </summary>
    [SerializeField] private List<GameObject> nghtTween;

    [SerializeField] private GameObject bossPirata;
    public GameObject estatuaMove;
    [SerializeField] private GameObject alavanca;

    [SerializeField] private float timeMove;

    [SerializeField] public List<GameObject> pointsToMove;

    [SerializeField] private List<GameObject> alavancaToRotate;

    [SerializeField] private GameObject otherAlavancaEstatua;

    private FocusPoint focusPoint;
    /// <summary>
    /// After a move, point holds the index of the next target, not the current one. BossPirata
    /// reads it to choose a firing side.
    /// </summary>
    public int point;

    private bool doingAnimation;

    private float distance;

    public float distMin;

    private GameMaster gm;

    private bool init;

    /// <summary>
    /// Guarded by init so the lookups run once, even though OnEnable fires on every re-enable.
    /// </summary>
    private void Init()
    {
        init = true;
        gm = GameMaster.Instance;
        focusPoint = GetComponent<FocusPoint>();
    }

    void OnEnable()
    {
        if (!init)
        {
            Init();
        }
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
    private void Resume()
    {
        // Distance is refreshed only when GameMaster raises Resume, so MoveStatue compares against
        // the value from the last Resume.
        distance = Vector2.Distance(gameObject.transform.position, gm.activatedPlayer.transform.position);
    }
    public void MoveStatue()
    {
        // Needs three things: the player within distMin, no move already running, and no tween
        // flagged on the statue's CadeadoClass.
        if (distance < distMin && !doingAnimation && !estatuaMove.GetComponent<CadeadoClass>().hasNightTween)
        {
            doingAnimation = true;
            if (nghtTween.Count > 0)
            {
                for (int i = 0; i < nghtTween.Count; i++)
                {
                    if (nghtTween[i] != null)
                    {
                        Destroy(nghtTween[i].gameObject);
                    }
                }
                nghtTween.Clear();
            }
            
            NightTweenParams paramsTioChefao = new NightTweenParams();
            paramsTioChefao.Property(NTPropType.transformLocalPosition,pointsToMove[point].transform.localPosition).OnFinish(()=> { doingAnimation = false;
                

                // The boss starts only when this lever's FocusPoint is active and the statue has
                // its object. The other lever's FocusPoint is switched off so it cannot start the
                // fight as well.
                if (focusPoint && focusPoint.enabled && estatuaMove.GetComponent<CadeadoClass>().hasPlacedObject)
                {
                    otherAlavancaEstatua.GetComponent<FocusPoint>().enabled = false;
                    GetComponent<BossPirataTrigger>().enabled = true;
                    GetComponent<BossPirataTrigger>().StartBossPirata();
                }

            }).Ease(ease);

            NightTweenParams paramsAlavanca = new NightTweenParams();
            paramsAlavanca.Property(NTPropType.transformEulerAngles,alavancaToRotate[point].transform.eulerAngles).Ease(ease);

            GameObject tweenEstatua = NightTween.Create(estatuaMove, timeMove, paramsTioChefao);
            GameObject tweenAlavanca = NightTween.Create(alavanca, 1, paramsAlavanca);
            nghtTween.Add(tweenEstatua);
            nghtTween.Add(tweenAlavanca);

            // Wraps to zero, so with two points the index goes 0, 1, 0, 1 across moves.
            point++;
            if (point >= pointsToMove.Count)
            {
                point = 0;
            }
        }
    }

    private void Pause()
    {
      
    }
}
