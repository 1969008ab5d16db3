/*
 * Starts the medieval boss encounter, or skips it when a stored "_clarice_" value of 1 says it is
 * done. In that case Start clears the Clarice blocker, saves and hides the vision block, and
 * deactivates this trigger. Otherwise it finds the book button and the key panel on the main
 * canvas and starts the boss button's unlock sequence. AtivaBoss then runs a timed cutscene that
 * ends by activating the boss.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BossMedievalTrigger : MonoBehaviour
{
    public GameObject bossMedieval;
    public GameObject timoPlayer;
    public GameObject mouseTarget;
    public GameObject portao;
    public Canvas canvas;
    public Button btLivros;
    public GameObject pnChaves;
    public GameObject clariceAI;
    public GameObject botãoBoss;
    public GameObject blockVision;

    void Start()
    {
        canvas = GameMaster.Instance.mainCanvas;
        if (AppPrefs.HasKey("_clarice_") && AppPrefs.GetInt("_clarice_") == 1)
        {
            clariceAI.GetComponent<ClariceAI>().desactive.SetActive(false);
            // Saving here makes BlockAreaTrigger.Load hide that block at its own Start in later
            // sessions as well.
            blockVision.GetComponent<BlockAreaTrigger>().Save();
            blockVision.SetActive(false);
            gameObject.SetActive(false);
        }
        else
        {
            foreach (Transform child in canvas.transform)
            {
                // Only direct children of the canvas are checked; if several match, the last one
                // wins.
                if (child.gameObject.tag == "BookUIChangeWorld" && !child.gameObject.GetComponent<UiWorldButton>())
                {
                    btLivros = child.gameObject.GetComponent<Button>();
                }
                else if (child.gameObject.GetComponent<ChavesCountUI>())
                {
                    pnChaves = child.gameObject;
                }
            }
            botãoBoss.GetComponent<Animator>().SetTrigger("ativa");
            (botãoBoss.GetComponent<FocusPoint>()).enabled = false;

            // The unlock coroutine runs on this behaviour, so it stops if this object is
            // deactivated.
            StartCoroutine(botãoBoss.GetComponent<CadeadoClass>().UnlockItens());
        }
    }

    public void AtivaBoss()
    {
        StartCoroutine(StartBoss());
    }

    IEnumerator StartBoss()
    {
        WaitForSeconds wait = new WaitForSeconds(2f);
        WaitForSeconds waitASec = new WaitForSeconds(1f);

        timoPlayer = GameMaster.Instance.playerTimo;

        timoPlayer.GetComponent<PlayerController>().anim.SetBool("cantMove", true);
        mouseTarget = GameMaster.Instance.targetPlayer;

        btLivros.enabled = false;
        GameMaster.Instance.changeCharacter.enabled = false;
        pnChaves.SetActive(false);
        mouseTarget.SetActive(false);

        // Cutscene timeline: 2 s, gate reset, 1 s, gate animation and scene-change flag, 2 s, then
        // the boss appears.
        yield return wait;

        portao.GetComponent<PassagemTrigger>().ResetPos();

        yield return waitASec;

        timoPlayer.GetComponent<PlayerController>().anim.SetBool("grade", true);
        GameMaster.Instance.events.changeScene = true;

        yield return wait;

        portao.GetComponent<PassagemTrigger>().timer = -1;
        bossMedieval.SetActive(true);
        GetComponent<BoxCollider2D>().isTrigger = false;
        GetComponent<BoxCollider2D>().enabled = false;
        // Deactivating the object is the last step, so it cannot cut the coroutine short.
        gameObject.SetActive(false);
    }
}
