/*
 * Hides a set of sprites when the player walks into this trigger and, if repeat is set, shows them
 * again when the player leaves. Entering fades each listed sprite to transparent and turns off its
 * collider and camera bound. When a fade finishes, that sprite is deactivated. A one-shot area
 * also stores a flag under this object's name and deactivates itself, and Start reads the flag
 * back so a cleared area stays gone. nghtTween holds the tweens currently driving the sprites and
 * is emptied before each new fade.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockAreaTrigger : MonoBehaviour
{
    public AudioClip fadeAudio;
    /// <summary>
    /// Never assigned here, so every tween in this class uses the enum's default ease.
    /// </summary>
    NightTween.EaseType ease;
    public bool repeat;
    public List<SpriteRenderer> sr;
    private List<GameObject> nghtTween = new List<GameObject>(0);
    private bool stepIn;
    public float timer = 2;

    /// <summary>
    /// Stays 0 unless Load finds the stored flag equal to 1.
    /// </summary>
    [HideInInspector] public int statusBlock;

    /// <summary>
    /// For repeatable areas, makes every sprite active, collidable and fully opaque again at once
    /// and clears stepIn, so the area is visible and can fade in again after being re-enabled.
    /// </summary>
    private void OnDisable()
    {
        if (repeat)
        {
            stepIn = false;
            for (int i = 0; i < sr.Count; i++)
            {
                sr[i].gameObject.SetActive(true);
                sr[i].GetComponent<BoxCollider2D>().enabled = true;
                Color c = sr[i].color;
                c.a = 1;
                sr[i].color = c;
            }
        }
    }

    private void Start()
    {
        Load();
    }

    /// <summary>
    /// Tweens each sprite to 80% opacity over timer seconds and retags it "ground"; these tweens
    /// join nghtTween, so a later fade destroys them first.
    /// </summary>
    public void FadeABit()
    {
        for (int i = 0; i < sr.Count; i++)
        {
            Color c = sr[i].color;
            c.a = 0.8f;

            NightTweenParams tweenSpr = new NightTweenParams()
                .Property(NTPropType.spriteRendererColor, c)
                .Ease(ease);

            GameObject tween = NightTween.Create(sr[i].gameObject, timer, tweenSpr);

            nghtTween.Add(tween);

            sr[i].tag = "ground";
        }
    }

    void FadeIn()
    {
        Debug.Log(name);
        stepIn = true;
        // Capacity becomes nonzero once any tween has been added, so this runs after the first
        // fade; destroying the old tweens keeps them from fighting the new ones over the same
        // colors.
        if (nghtTween.Capacity > 0)
        {
            for (int i = 0; i < nghtTween.Count; i++)
            {
                if (nghtTween[i].gameObject != null)
                    Destroy(nghtTween[i].gameObject);
            }
            nghtTween.Clear();
        }
        GameMaster.Instance.soundController.PlayAudio(fadeAudio);
        for (int i = 0; i < sr.Count; i++)
        {
            Color c = sr[i].color;
            c.a = 0;

            if (sr[i].GetComponent<BoxCollider2D>())
            {
                sr[i].GetComponent<BoxCollider2D>().enabled = false;
            }
            if (sr[i].GetComponent<BoundCamera>())
            {
                sr[i].GetComponent<BoundCamera>().enabled = false;
            }

            GameObject go = sr[i].gameObject;

            NightTweenParams tweenSpr = new NightTweenParams()
                .Property(NTPropType.spriteRendererColor, c)
                .OnFinish(() =>
                {
                    // Runs once per sprite when its fade ends, so with several sprites Save and
                    // DesactvAll run once for each sprite.
                    go.gameObject.SetActive(false);
                    if (!repeat)
                    {
                        Save();
                        gameObject.SetActive(false);
                    }
                    if (GetComponent<DesativaObjectsTrigger>())
                    {
                        GetComponent<DesativaObjectsTrigger>().DesactvAll();
                    }
                })
                .Ease(ease);

            GameObject tween = NightTween.Create(go, timer, tweenSpr);

            nghtTween.Add(tween);
        }
    }

    void FadeOut()
    {
        stepIn = false;
        if (nghtTween.Count > 0)
        {
            for (int i = 0; i < nghtTween.Count; i++)
            {
                Destroy(nghtTween[i].gameObject);
            }
            nghtTween.Clear();
        }
        for (int i = 0; i < sr.Count; i++)
        {
            sr[i].gameObject.SetActive(true);
            sr[i].GetComponent<BoxCollider2D>().enabled = true;
            Color c = sr[i].color;
            c.a = 1;

            NightTweenParams tweenSpr = new NightTweenParams()
                .Property(NTPropType.spriteRendererColor, c)
                .Ease(ease);

            // The fade back always takes 2 seconds, regardless of timer.
            GameObject tween = NightTween.Create(sr[i].gameObject, 2f, tweenSpr);

            nghtTween.Add(tween);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // stepIn blocks a second fade-in while the player is already inside.
        if (collision.tag == "Player" && !stepIn)
        {
            StopAllCoroutines();
            FadeIn();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Player" && repeat && stepIn)
        {
            StopAllCoroutines();

            FadeOut();
        }
    }

    public void Save()
    {
        // The key is the GameObject name, so objects that share a name also share this flag.
        AppPrefs.SetInt(name, 1);
    }

    void Load()
    {
        if (AppPrefs.GetInt(name) == 1)
        {
            statusBlock = AppPrefs.GetInt(name);

            if (GetComponent<DesativaObjectsTrigger>())
            {
                GetComponent<DesativaObjectsTrigger>().DesactvAll();
            }
            gameObject.SetActive(false);
        }
    }
}
