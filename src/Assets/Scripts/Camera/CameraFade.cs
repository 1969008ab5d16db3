/*
 * Runs a full-screen sprite fade for scene and world changes, coordinating camera zoom, trigger
 * areas, input raycasts and player control through GameMaster's events. The sprite starts opaque,
 * and enabling the component starts FadeIn. After one second, FadeIn applies any pending trigger
 * settings and fades alpha to 0 before handing control back. ChangeWorld or StartFadeOut fade to
 * opaque, run the clicked button and the world change, then chain back into FadeIn. The flags
 * changeScene and _changeWorld select the extra steps and are cleared at the end of each fade in.
 */
using System.Collections;
using UnityEngine;

public class CameraFade : MonoBehaviour
{
    public float fadeTime = 2f;
    public bool changeScene;
    public bool _changeWorld;
    public bool noItem;

    public SpriteRenderer spriteFade;

    public Color fadeColorIn = new Color(0.01f,0.01f,0.01f,1);
    public Color fadeColorOut = new Color(0.01f, 0.01f, 0.01f, 0);
    private YieldInstruction fadeInstruction = new WaitForEndOfFrame();

    public bool isFading;
    public InfosTrigger infosTriggers;

    private GameObject goRecieved;
    private GameMaster gm;

    public EventClick evntClick;

    void Awake()
    {
        Color color = spriteFade.color;
        // Starting opaque is what lets the FadeIn started from OnEnable pass its alpha > 0 check.
        color.a = 1f;
        spriteFade.color = color;
    }

    void Start()
    {
        gm = GameMaster.Instance;
        evntClick = gm.evntClick;
        gm.mainCanvasGraphicRaycast.enabled = false;
    }

    void OnEnable()
    {
        StartCoroutine(FadeIn());
    }

    void OnDestroy()
    {
        if (spriteFade != null)
        {
            // Destroys only the SpriteRenderer component, not its GameObject.
            Destroy(spriteFade);
        }
    }

    public void ChangeWorld(GameObject buttonClicked)
    {
        // Ignored unless the fade is fully clear, so a click during a fade does nothing. The
        // button stays disabled until FadeOut finishes the world change.
        if(spriteFade.color.a <= 0)
        {
            _changeWorld = true;
            goRecieved = buttonClicked;
            goRecieved.GetComponent<UiWorldButton>().bt_PnLivros.enabled = false;

            if (goRecieved.GetComponent<UiWorldButton>().newUnlocked)
            {
                if (goRecieved.GetComponent<UiWorldButton>().newUnlocked.activeSelf)
                    goRecieved.GetComponent<UiWorldButton>().newUnlocked.SetActive(false);
            }

            gm.mainCanvasGraphicRaycast.enabled = false;

            gm.events.CanMovePlayer(false);
            gm.events.PlayerChangeWorldAnim(true);

            StartFadeOut();
        }
    }

    private IEnumerator FadeIn()
    {
        yield return new WaitForSeconds(1f);

        if (spriteFade.color.a > 0)
        {
            if (infosTriggers)
            {
                // The trigger's zoom, or 4 by default, goes through CalcRatioZoom so that the
                // visible width follows the canvas aspect.
                gm.cam.orthographicSize = GetComponent<BoundCamera>().CalcRatioZoom(infosTriggers.cameraZoom);

                #region ECLIPSE AREA CONTROLLER
                if (infosTriggers.blackArea)
                {
                    infosTriggers.blackArea.SetActive(!infosTriggers.blackArea.activeSelf);
                }


                if (infosTriggers.blackAreaMask)
                {
                    infosTriggers.blackAreaMask.SetActive(!infosTriggers.blackAreaMask.activeSelf);
                }
                #endregion

                //INVERTE A LAYER SE TIVER PARA PODER INTERAGIR OU NÃO COM O TRIGGER NOVAMENTE
                if (infosTriggers.changeLayer.Count > 0)
                {
                    for (int i = 0; i < infosTriggers.changeLayer.Count; i++)
                    {
                        // Each pass swaps layers 10 and 0.
                        if (infosTriggers.changeLayer[i].layer == 10)
                            infosTriggers.changeLayer[i].layer = 0;
                        else
                            infosTriggers.changeLayer[i].layer = 10;
                    }
                }

                gm.mainCanvasGraphicRaycast.enabled = true;
            }
            else
                gm.cam.orthographicSize = GetComponent<BoundCamera>().CalcRatioZoom(4f);

            // Cleared so that a later FadeIn with no trigger falls back to zoom 4.
            infosTriggers = null;

            if (changeScene || _changeWorld)
            {
                if(!gm.events.endGame)
                    gm.events.UpdateCameraPos();                    
            }
           
            //EFEITO DO FADE
            //Fade in uses a While Loop so that we don't need to keep calling the function in order to update the fade. 
            //It uses Time.deltaTime as its basis so the Fade In is tied to real time passing rather than frame number. 
            //As the fade is updated, the color's alpha is changed and the Sprite Renderer's color is updated.
            float elapsedTime = 0f;
            spriteFade.color = fadeColorIn;
            Color color = fadeColorIn;
            bool once = false;

            while (elapsedTime < fadeTime)
            {
                yield return fadeInstruction;
                elapsedTime += Time.deltaTime;

                // Clamp01 makes the last frame land on exactly 0, which ChangeWorld and FadeOut
                // check for.
                color.a = 1f - Mathf.Clamp01(elapsedTime / fadeTime);
                spriteFade.color = color;

                // once makes PlayerChangeWorldAnim(false) fire a single time, on the first frame
                // while the sprite is still more than half opaque.
                if (color.a > 0.5f && _changeWorld && !once)
                {
                    once = true;
                    gm.events.PlayerChangeWorldAnim(false);
                }
            }

            if (!gm.events.endGame)
            {
                gm.events.ActivePlayerController();

                if (changeScene || _changeWorld)
                {
                    if (_changeWorld)
                    {
                        // Waits for layer 1 of the player's animator to reach Idle before the
                        // tutorial runs.
                        while (!(gm.activatedPlayer.GetComponent<PlayerController>().anim.GetCurrentAnimatorStateInfo(1).IsName("Idle")))
                        {
                            yield return new WaitForEndOfFrame();
                        }

                        gm.events.Tutorial();
                    }

                    gm.events.CanMovePlayer(true);
                    Debug.Log("terminou");
                }

                if (GameMaster.Instance.evntClick.currentObjectUI != null)
                {
                    GameMaster.Instance.evntClick.currentObjectUI.lockCamera = false;
                }

                gm.mainCanvasGraphicRaycast.enabled = true;
            }
            else
            {
                // With endGame set, player control and raycasts stay off, and the flag is reset
                // for the next fade.
                gm.events.endGame = false;
            }

            isFading = false;
            _changeWorld = false;
            changeScene = false;
            noItem = false;

            Debug.Log("acabou");
        }
    }

    private IEnumerator FadeOut()
    {
        // Runs only from a fully clear sprite, alpha exactly 0, which FadeIn's clamped ending
        // provides.
        if (spriteFade.color.a == 0)
        {
            if (_changeWorld)
            {
                float timeAnim = 0.1f;
                yield return new WaitForSeconds(timeAnim);
            }

            float elapsedTime = 0f;
            spriteFade.color = fadeColorOut;
            Color color = fadeColorOut;

            isFading = true;
            
            while (elapsedTime < fadeTime)
            {
                yield return fadeInstruction;
                elapsedTime += Time.deltaTime;

                color.a = Mathf.Clamp01(elapsedTime / fadeTime);
                spriteFade.color = color;
            }

            // The button's own click runs before the world change event, and the button is enabled
            // again afterwards.
            if(goRecieved != null)
                goRecieved.GetComponent<UiWorldButton>().bt_PnLivros.onClick.Invoke();
           

            if (_changeWorld)
            {
                GameMaster.Instance.events.ChangeWorld(goRecieved);
                goRecieved.GetComponent<UiWorldButton>().bt_PnLivros.enabled = true;
            }              

            StartFadeIn();
            goRecieved = null;
        }
        else
        {
            yield return new WaitForEndOfFrame();
        }
    }

    public void StartFadeIn()
    {
        StartCoroutine(FadeIn());
    }

    public void StartFadeOut()
    {
        StartCoroutine(FadeOut());
    }
}
