/*
 * Restores and drives the unlock state of a row of UnlockWorld objects and the masks that block
 * their passages. Init reads the saved "_livro_" keys once. UnlockNext opens one passage by
 * tweening its mask away. The trigger callbacks enable the UnlockWorld components only while the
 * player stands inside this collider.
 */
using System.Collections.Generic;
using UnityEngine;

public class LivrosHubUnlock : MonoBehaviour
{
    public List<UnlockWorld> unlockWorlds;
    public List<GameObject> masksPassage;

    [SerializeField] private List<Transform> masksPosition;

    private bool activated;
    private bool init;


    void Init()
    {
        if (!init)
        {
            init = true;
            // If the last index has no saved key, only the last world's collider is enabled and
            // the rest stay as placed. With 3 worlds, the key checked is "_livro_2".
            if (!AppPrefs.HasKey("_livro_" + (unlockWorlds.Count - 1)))
            {
                unlockWorlds[unlockWorlds.Count - 1].GetComponent<BoxCollider2D>().enabled = true;
                return;
            }

            for (int a = 0; a < unlockWorlds.Count; a++)
            {
                if (AppPrefs.HasKey("_livro_" + a))
                {
                    // A saved 1 hides that world, its book, its collider and its mask. Any other
                    // saved value removes only the mask and makes the world clickable. Indices
                    // without a key are left untouched. masksPassage must be at least as long as
                    // unlockWorlds.
                    if (AppPrefs.GetInt("_livro_" + a) == 1)
                    {
                        unlockWorlds[a].gameObject.SetActive(false);
                        unlockWorlds[a].livroBP.gameObject.SetActive(false);
                        unlockWorlds[a].GetComponent<BoxCollider2D>().enabled = false;
                        unlockWorlds[a].enabled = false;
                        masksPassage[a].gameObject.SetActive(false);
                    }
                    else
                    {
                        masksPassage[a].gameObject.SetActive(false);
                        unlockWorlds[a].GetComponent<BoxCollider2D>().enabled = true;
                    }
                }
            }
        }
    }

    public void UnlockNext(int worldNext)
    {
        unlockWorlds[worldNext].GetComponent<BoxCollider2D>().enabled = true;
        foreach (Transform item in masksPassage[worldNext].transform)
        {
            if(item.GetComponent<ParticleSystem>())
            {
                item.gameObject.SetActive(true);
            }
        }

        NightTweenParams nightTween = new NightTweenParams();
        // The mask slides to its masksPosition entry after a 1 second delay. The pathfinding graph
        // is rescanned only when the tween finishes, so the scan sees the mask in its new place.
        nightTween.Property(NTPropType.transformLocalPosition, masksPosition[worldNext].transform.localPosition).Delay(1f).OnFinish(() =>
        {
            AstarPath.active.Scan();
        }).Ease(NightTween.EaseType.Linear);
        NightTween.Create(masksPassage[worldNext], 2, nightTween);
    }

    private void OnEnable()
    {
        if (!init)
        {
            Init();
        }

        for (int a = 0; a < unlockWorlds.Count; a++)
        {
            unlockWorlds[a].enabled = false;
        }
        activated = false;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            // activated stops repeated entries from re-enabling the worlds, and leaving the
            // trigger clears it.
            if (!activated)
            {
                activated = true;

                for (int a = 0; a < unlockWorlds.Count; a++)
                {
                    unlockWorlds[a].enabled = true;
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            activated = false;
            for (int a = 0; a < unlockWorlds.Count; a++)
            {
                unlockWorlds[a].enabled = false;
            }
        }
    }
}
