/*
 * Shared base for scene NPCs. It resolves the Animator, Tips and speech balloon once, and
 * subscribes to the GameMaster Resume event while enabled. On each Resume it keeps the talk
 * animation in step with the balloon until the linked lock has its object placed. Subclasses
 * extend Init and Resume.
 */
using UnityEngine;

public class baseNPC : MonoBehaviour
{
    public CadeadoClass cadeadoClass;
    public Animator anim;

    protected float time;
    public float timerAnim = 10;
    protected BalaoTip balaoTip;
    public Tips tips;

    protected bool init;

    /// <summary>
    /// Guarded by init, so it runs once even when a subclass calls it before Start.
    /// </summary>
    protected virtual void Init()
    {
        if (init == false)
        {
            init = true;
            
            if(anim == null)
            {
                anim = GetComponentInChildren<Animator>();
            }

            if(tips == null)
            {
                tips = GetComponent<Tips>();
            }

            if(tips != null)
            {
                balaoTip = tips.balao;
            }

        }
    }

    protected virtual void Start()
    {
        if(init == false)
        {
            Init();
        }
    }

    void OnEnable()
    {
        GameMaster.Instance.Resume += Resume;
    }

    void OnDisable()
    {
        if (GameMaster.Instance)
        {
            GameMaster.Instance.Resume -= Resume;
        }
    }

    protected virtual void Resume()
    {
        if(cadeadoClass && cadeadoClass.hasPlacedObject == false)
        {
            if (balaoTip && balaoTip.enabled)
            {
                anim.SetBool("talk", true);
                time = 0;
            }
            else
            {
                anim.SetBool("talk", false);
            }

        }
    }
}
