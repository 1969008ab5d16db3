/*
 * Shows a hint balloon after the same object has been clicked limitClick times in a row. The click
 * count is tied to GameMaster's evntClick.cadeadoObjTip, so clicking a different hint object
 * restarts the count there. When imgsDicasAnim has frames, Resume is subscribed to GameMaster's
 * Resume event to cycle them on the balloon. It unsubscribes itself once the balloon closes.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tips : MonoBehaviour
{
    public BalaoTip balao;
    public BalaoTip balaoClarice;
    public Sprite imagemDica;
    public List<Sprite> imgsDicasAnim;
    public GameMaster gameMaster;
    public float limitTime;
    private float timeTip;
    public int limitClick;
    private int clicks;
    public bool actvDica;
    bool forPlayer;
    private float time;
    private int imgChange = 1;

    void OnEnable()
    {
        // With no balloon assigned, the hint goes to whichever player is active, so both players'
        // balloons are fetched.
        if (balao == null)
        {
            balao = GameMaster.Instance.playerTimo.GetComponent<PlayerController>().balaoTip;
            balaoClarice = GameMaster.Instance.playerClarice.GetComponent<PlayerController>().balaoTip;

            forPlayer = true;
        }
        gameMaster = GameMaster.Instance;
        // Hints stay off unless actvDica is set.
        if (!actvDica)
        {
            enabled = false;
        }
    }

    void OnDisable()
    {
        clicks = 0;
    }

    public void TipsClicked()
    {
        if (enabled)
        {
            if (gameMaster.evntClick.cadeadoObjTip != null && gameMaster.evntClick.cadeadoObjTip == gameObject)
            {
                clicks++;
            }
            else
            {
                gameMaster.evntClick.cadeadoObjTip = gameObject;
                clicks = 1;
            }

            // With a limitClick of 3, the third click in a row shows the hint. A limitClick of 0
            // or 1 shows it on the first click. The count resets even when a balloon was already
            // open.
            if (clicks >= limitClick)
            {

                if (!balao.enabled)
                {
                    balao.forPlayer = forPlayer;
                    if (forPlayer)
                    {

                        if (gameMaster.playerTimo.activeSelf)
                        {

                            if (imgsDicasAnim.Count > 0)
                            {
                                GameMaster.Instance.Resume += new GameMaster.OnResume(Resume);
                            }
                            balao.img = imagemDica;
                            balao.enabled = true;
                        }
                        else
                        {
                            // When Timo is inactive, Clarice's balloon shows the onlyTimo image
                            // instead of the hint.
                            balaoClarice.img = gameMaster.evntClick.onlyTimo;
                            balaoClarice.enabled = true;
                        }
                    }
                    else
                    {
                        balao.img = imagemDica;
                        balao.enabled = true;
                    }

                }
                clicks = 0;
            }
        }
    }

    private void Resume()
    {
        if (balao.enabled)
        {
            time += Time.deltaTime;
            if (time > 0.2f)
            {
                // Frames change after more than 0.2 s of accumulated time. imgChange starts at 1,
                // so with 3 frames the shown indices run 1, 2, 0, 1 and so on.
                balao.img = imgsDicasAnim[imgChange % imgsDicasAnim.Count];
                imgChange++;
                if (imgChange > imgsDicasAnim.Count - 1)
                {
                    imgChange = 0;
                }
                time = 0;
            }
        }
        else
        {
            GameMaster.Instance.Resume -= new GameMaster.OnResume(Resume);
            imgChange = 1;
        }
    }
}
