/*
 * Hides an already collected key on enable; otherwise, on its first Resume while active, it tweens
 * to nextPos and then enables its BoxCollider2D.
 */
using UnityEngine;

public class ChaveLivro : MonoBehaviour
{
    public NightTween.EaseType ease;
    public Transform nextPos;
    bool once;

    private void OnEnable()
    {
        GameMaster.Instance.Resume += Resume;

        // Hiding the key here also runs OnDisable, which unsubscribes Resume again.
        if(GameMaster.Instance.chavesColetadas.Contains(gameObject))
        {
            gameObject.SetActive(false);
        }
    }

    private void OnDisable()
    {
        if (GameMaster.Instance)
            GameMaster.Instance.Resume -= Resume;
    }

    void Resume()
    {
        if(gameObject.activeSelf)
        {
            // once allows the move only on the first Resume in this component's lifetime; that
            // Resume is used up even when nextPos is null.
            if (!once)
            {
                once = true;
                if (nextPos != null)
                {
                    NightTweenParams npar = new NightTweenParams().Property(NTPropType.transformPosition, nextPos.position)
                        .OnFinish(() => { if (!GetComponent<BoxCollider2D>().enabled) GetComponent<BoxCollider2D>().enabled = true; }).Ease(ease);
                    NightTween.Create(gameObject, 1, npar);
                }
            }
        }
    }
}
