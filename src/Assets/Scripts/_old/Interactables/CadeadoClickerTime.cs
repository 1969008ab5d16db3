/*
 * Opens a lock for a limited time once an object has been placed in it. Start caches the
 * CadeadoClass and subscribes Resume to GameMaster's Resume event. Each Resume call refreshes the
 * distance to the active player and, while the lock is open, advances the countdown.
 * ClickedCadeadoTimer opens the lock only within that distance, and Resume closes it when the
 * timer runs out, so the two methods share the actv flag, the timer and the distance.
 */
using UnityEngine;
using UnityEngine.UI;

public class CadeadoClickerTime : MonoBehaviour
{
    public AudioClip audioAbrindo;
    public AudioClip audioFechando;
    public int timerMax;

    private float timer;
    private bool actv;
    /// <summary>
    /// Only Resume writes this, so a click before the first Resume sees 0 and passes the range
    /// check.
    /// </summary>
    private float distance;
    private GameObject character;
    private CadeadoClass cadeadoClass;
    [SerializeField] private BalaoTip tip;
    [SerializeField] private GameObject timerClock;
    [SerializeField] private Image imgClock;

    private void Start()
    {
        cadeadoClass = GetComponent<CadeadoClass>();
        character = GameMaster.Instance.activatedPlayer;
        GameMaster.Instance.Resume += new GameMaster.OnResume(Resume);
        tip = GetComponentInChildren<BalaoTip>();
        tip.enabled = true;
    }

    private void OnDisable()
    {
        if (GameMaster.Instance)
        {
            GameMaster.Instance.Resume -= new GameMaster.OnResume(Resume);
        }
    }

    private void OnEnable()
    {
        if (GameMaster.Instance && cadeadoClass != null) { if (cadeadoClass.hasPlacedObject)
            {
                GameMaster.Instance.Resume += new GameMaster.OnResume(Resume);
            }
        }
    }

    public void ClickedCadeadoTimer()
    {
        // Opening needs a placed object, the player within 2 units and the lock not already open,
        // so clicks while it is open do nothing.
        if (cadeadoClass.hasPlacedObject && distance <= 2 && !actv)
        {
            if (cadeadoClass.anim)
            {
                cadeadoClass.anim.SetTrigger("ativa");
            }
            GameMaster.Instance.soundController.PlayAudio(audioAbrindo);
            StartCoroutine(cadeadoClass.UnlockItens());
            actv = true;
            tip.Finish();
            if (timerClock != null)
            {
                timerClock.SetActive(true);
            }
            if (imgClock != null)
            {
                imgClock.fillAmount = 0;
            }
        }
    }

    void Resume()
    {
        if (character != GameMaster.Instance.activatedPlayer)
        {
            character = GameMaster.Instance.activatedPlayer;
        }
        distance = Vector2.Distance(gameObject.transform.position, character.transform.position);
        // A timerMax of 0 or less leaves an opened lock open, because the countdown never runs.
        if (timerMax > 0 && actv)
        {
            timer += Time.deltaTime;
            if (imgClock != null)
            {
                // The clock fills from 0 to 1. With timerMax 10 and timer 2.5 it shows 0.25.
                imgClock.fillAmount = timer / timerMax;
            }
           
            if (timer >= timerMax)
            {
                if (cadeadoClass.anim)
                {
                    cadeadoClass.anim.SetTrigger("desativa");
                }
                GameMaster.Instance.soundController.PlayAudio(audioFechando);
                StartCoroutine(cadeadoClass.UnlockItens());
                actv = false;
                timer = 0;
                if (timerClock != null)
                {
                    timerClock.SetActive(false);
                }
            }
        }
    }
}
