/*
 * Opens and closes a blocking object across a passage by tweening its local position. The open
 * state is saved under this GameObject's name in AppPrefs, with 1 for open and 0 for closed.
 * MoveBlock opens the passage and, when timeToPass is set, closes it again through ResetPos as
 * soon as the opening tween ends. ResetPos closes either after a wait (closeInstantly) or at once
 * with a slower tween. OnTriggerEnter2D cancels any pending close, forces the passage open and
 * switches this component off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PassagemTrigger : MonoBehaviour
{
    public AudioClip audioAbrindo;
    public AudioClip audioFechando;
    public NightTween.EaseType ease;
    /// <summary>
    /// Seconds to wait before a closeInstantly close. The slow close tween is given timer + 0.5, so
    /// a timer of 3 gives 3.5.
    /// </summary>
    public float timer;
    public bool actvated;
    public bool timeToPass;
    public bool closeInstantly;
    public bool collided;

    [SerializeField] private List<GameObject> disableAfterColision;
    [SerializeField] private GameObject blockPassage;
    [SerializeField] private Transform moveBlockTo;
    [SerializeField] private CadeadoClickerTime cadeadoClicker;
    [SerializeField] private GameObject timerClock;
    [SerializeField] private bool trap;

    private Vector3 blockIniPos;
    /// <summary>
    /// Holds the running tween object. Every new tween destroys the previous one first, so two
    /// tweens never move the block at the same time.
    /// </summary>
    private GameObject nightTween;
    private BoxCollider2D boxCollider2D;
    private Animator anim;
    private bool init;

    /// <summary>
    /// MoveBlock and ResetPos also call this lazy set-up, so they work even before Awake has run.
    /// blockIniPos is the closed position that the close tweens return to.
    /// </summary>
    void Init()
    {
        anim = GetComponentInChildren<Animator>();
        blockIniPos = blockPassage.transform.localPosition;
        boxCollider2D = blockPassage.GetComponent<BoxCollider2D>();
        init = true;
    }

    private void Awake()
    {
        if (!init)
        {
            Init();
        }
    }

    public void MoveBlock()
    {
        if(!init)
        {
            Init();
        }
        // If the save already says open, the lock clicker and the timer clock are switched off
        // before the passage reopens.
        Load();

        if (anim)
        {
            anim.SetTrigger("abre");
        }
        GameMaster.Instance.soundController.PlayAudio(audioAbrindo);
        AppPrefs.SetInt(gameObject.name, 1);
        NightTweenParams tweenParams = new NightTweenParams();
        if (moveBlockTo != null)
        {
           tweenParams.Property(NTPropType.transformLocalPosition, moveBlockTo.localPosition);
        }
        else
        {
            // Without moveBlockTo, the tween targets the block's current position and is given 0
            // as its length. Only the callbacks and collider changes then have any effect.
            tweenParams.Property(NTPropType.transformLocalPosition, blockPassage.transform.localPosition);

        }

        // CheckToReset receives timeToPass when the tween starts and sets actvated only for
        // passages that stay open.
        tweenParams.OnStart(CheckToReset, new object[] { timeToPass }).OnFinish(() =>
         {
             boxCollider2D.enabled = false;
             if (blockPassage.transform.childCount > 0)
             {
                 foreach (Transform item in blockPassage.transform)
                 {
                     item.GetComponent<BoxCollider2D>().enabled = false;
                 }
             }
             if(timeToPass)
             {
                 ResetPos();
             }
         }).Ease(ease);
        if (nightTween)
        {
            Destroy(nightTween);
        }
        if (moveBlockTo != null)
        {
            nightTween = NightTween.Create(blockPassage.gameObject, 1, tweenParams);
        }
        else
        {
            nightTween = NightTween.Create(blockPassage.gameObject, 0, tweenParams);
        }
       
    }

    void CheckToReset(object[] parameters)
    {
        bool boolParam = (bool)parameters[0];
        if (!boolParam)
        {
            actvated = true;

        }
    }

    public void ResetPos()
    {
        if(!init)
        {
            Init();
        }
        // OnTriggerEnter2D sets collided, and its forced opening clears it when finished. Any
        // close requested in between is dropped.
        if (!collided)
        {
            actvated = false;
            if (closeInstantly)
            {
                StartCoroutine(Wait());
            }
            else
            {
                if (anim)
                {
                    anim.SetTrigger("fecha");
                }
                GameMaster.Instance.soundController.PlayAudio(audioFechando);
                // On this path a trap passage keeps its saved open value. The closeInstantly path
                // in Wait writes 0 regardless.
                if (!trap)
                {
                    AppPrefs.SetInt(gameObject.name, 0);
                }

                // Colliders come back on as soon as closing starts, before the block has moved
                // back.
                boxCollider2D.enabled = true;
                if (blockPassage.transform.childCount > 0)
                {
                    foreach (Transform item in blockPassage.transform)
                    {
                        item.GetComponent<BoxCollider2D>().enabled = true;
                    }

                }
                NightTweenParams tweenParams = new NightTweenParams();
                if(moveBlockTo != null)
                {
                    tweenParams.Property(NTPropType.transformLocalPosition, blockIniPos);
                }
                else
                {
                    tweenParams.Property(NTPropType.transformLocalPosition, blockPassage.transform.localPosition);
                }
                tweenParams.Ease(ease);
                if (nightTween)
                {
                    Destroy(nightTween);
                }


                nightTween = NightTween.Create(blockPassage.gameObject, timer + 0.5f, tweenParams);
            }
        }
    }

    /// <summary>
    /// After timer seconds the block's colliders come back on. The block slides to blockIniPos over
    /// 1 only when moveBlockTo is set.
    /// </summary>
    IEnumerator Wait()
    {
        yield return new WaitForSeconds(timer);
        if (anim)
        {
            anim.SetTrigger("fecha");
        }
        GameMaster.Instance.soundController.PlayAudio(audioFechando);

        AppPrefs.SetInt(gameObject.name, 0);
        boxCollider2D.enabled = true;
        foreach (Transform item in blockPassage.transform)
        {
            item.GetComponent<BoxCollider2D>().enabled = true;
        }
        if (moveBlockTo)
        {
            NightTweenParams tweenParams = new NightTweenParams().Property(NTPropType.transformLocalPosition, blockIniPos).Ease(ease);
            if(nightTween)
            {
                Destroy(nightTween);
            }
            nightTween = NightTween.Create(blockPassage.gameObject, 1f, tweenParams);
        }
    }

    private void ResetActivate(object[] parameters)
    {
        actvated = false;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Unity still sends trigger messages to disabled components. This check stops a passage
        // that has already been forced open from reacting again.
        if (enabled)
        {
            Debug.Log(other.name);
            if (other.tag == "Player")
            {
                collided = true;
                // Stops a pending Wait close and the current tween before forcing the passage
                // open.
                StopAllCoroutines();
                Destroy(nightTween);
                if (anim)
                {
                    AnimatorStateInfo anims = anim.GetCurrentAnimatorStateInfo(1);
                    // Skips restarting the open animation and sound if animator layer 1 is already
                    // in the abrindo state.
                    if (!anims.IsName("abrindo"))
                    {
                        anim.SetTrigger("abre");
                        GameMaster.Instance.soundController.PlayAudio(audioAbrindo);
                    }

                }
                NightTweenParams tweenParams = new NightTweenParams();
                if(moveBlockTo != null)
                {
                    tweenParams.Property(NTPropType.transformLocalPosition, moveBlockTo.localPosition);
                }
                else
                {
                    tweenParams.Property(NTPropType.transformLocalPosition, blockPassage.transform.localPosition);
                }
                tweenParams.OnFinish(() =>
                {
                    boxCollider2D.enabled = false;
                    // Disabling the component makes this a one-time event, because the enabled
                    // check ignores later entries.
                    enabled = false;
                    collided = false;

                }).Ease(ease);
                nightTween= NightTween.Create(blockPassage.gameObject, 0, tweenParams);
                if (cadeadoClicker != null)
                {
                    cadeadoClicker.enabled = false;
                }
                if(timerClock != null)
                {
                    timerClock.SetActive(false);
                }
                AppPrefs.SetInt(gameObject.name, 1);

            }
        }
    }

    /// <summary>
    /// Reads the key written by MoveBlock, ResetPos, Wait and OnTriggerEnter2D. GameObject names
    /// must differ, or their saves overwrite each other.
    /// </summary>
    private void Load()
    {
        if (AppPrefs.GetInt(gameObject.name) == 1)
        {

            if (cadeadoClicker != null)
            {
                cadeadoClicker.enabled = false;
            }
            if (timerClock != null)
            {
                timerClock.SetActive(false);
            }
        }
    }
}
