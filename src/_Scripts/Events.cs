/*
 * Runs the game's scripted transitions for two playable characters: moving the shared player
 * target and repathing through the A* components, switching worlds and characters, locking the
 * camera onto a point, sliding in expression and tutorial panels, and playing the ending sequence.
 * Start caches components from the GameMaster on the same GameObject, so every public method
 * relies on Start having run first. Most methods act on whichever character is active: they check
 * playerTimo.activeSelf and otherwise use Clarice's components. Input is gated by changeScene,
 * targetMover.onlyOnDoubleClick and the main canvas raycaster, and CanMovePlayer(true) is the
 * usual call that hands control back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Pathfinding;
using UnityEngine.UI;

public class Events : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Values are used as list indexes in CallEstado, so Feliz is 0, Triste 1 and Zangado 2, and
    /// both sprite lists must follow this order.
    /// </summary>
    public enum FeicaoPersonagem
    {
        Feliz,
        Triste,
        Zangado
    }
    /// <summary>
    /// Each list needs at least three sprites, one per FeicaoPersonagem value in enum order, or
    /// CallEstado indexes past its end.
    /// </summary>
    public List<Sprite> FeicaoPersonagemTimo, FeicaoPersonagemClarice;
    /// <summary>
    /// Seconds a panel stays fully shown before its hide tween starts; CallTutorial uses it as well
    /// as CallEstado.
    /// </summary>
    public float timeFeicao;
    /// <summary>
    /// Set true by ChangeScene and CanMovePlayer(false), and cleared by UpdateCameraPos and
    /// CanMovePlayer(true).
    /// </summary>
    public bool changeScene;
    /// <summary>
    /// When true, the next Focus(float) run that reaches its end starts StartEndGameCG;
    /// endGameStarted is set as the ending begins, so it runs only once.
    /// </summary>
    public bool endGame;
    public bool endGameStarted;
    [SerializeField] private GameObject painelFeicao;
    [SerializeField] private GameObject painelTutorial;
    [SerializeField] private GameObject painelMenu;
    private GameObject menuAtivado;
    private GameObject playerTimo;
    private GameObject playerClarice;
    private GameMaster gm;
    private BoundCamera boundCamera;
    private TargetMover_Touch targetMover;
    private AIDestinationSetter timoDestinationSetter;
    private AIDestinationSetter clariceDestinationSetter;
    private AILerp_Modify timoAILerp;
    private AILerp_Modify clariceAILerp;
    private CameraFade CameraFade;
    private UiWorldButton uiWorld;
    private PlayerController claricePlayerController;
    private PlayerController timoPlayerController;
    [SerializeField] private EndGameRefs endGameRefs;
    #endregion

    #region Methods
    /// <summary>
    /// gm must be fetched first because every other reference is read through it, including the two
    /// player objects and the camera.
    /// </summary>
    private void Start()
    {
        gm = GetComponent<GameMaster>();
        playerTimo = gm.playerTimo;
        playerClarice = gm.playerClarice;

        boundCamera = gm.cam.GetComponent<BoundCamera>();
        targetMover = gm.targetPlayer.GetComponent<TargetMover_Touch>();
        
        timoDestinationSetter = playerTimo.GetComponent<AIDestinationSetter>();
        timoAILerp = playerTimo.GetComponent<AILerp_Modify>();
        clariceDestinationSetter = playerClarice.GetComponent<AIDestinationSetter>();
        clariceAILerp = playerClarice.GetComponent<AILerp_Modify>();

        claricePlayerController = playerClarice.GetComponent<PlayerController>();
        timoPlayerController = playerTimo.GetComponent<PlayerController>();
        CameraFade = gm.cam.GetComponent<CameraFade>();
    }

    /// <summary>
    /// Disables camera bounding, moves the target to the trigger's destination and repaths the
    /// active character toward it. It then starts the camera fade and gives the trigger data to
    /// CameraFade. Input stays blocked because the raycaster is off, double-click mode is cleared
    /// and changeScene is true; UpdateCameraPos clears changeScene and re-enables bounding.
    /// </summary>
    public void ChangeScene(InfosTrigger infosTrigger)
    {
        boundCamera.enabled = false;
        gm.targetPlayer.transform.position = infosTrigger.newPosition.transform.position;
        targetMover.UpdatePosition(infosTrigger.newPosition.transform.position);

        // Forces an immediate path search so the character heads for the moved target instead of
        // finishing its old path.
        if (playerTimo.activeSelf)
            timoDestinationSetter.ai.onSearchPath();
        else
            clariceDestinationSetter.ai.onSearchPath();

        CameraFade.StartFadeOut();
        CameraFade.infosTriggers = infosTrigger;
        
        CameraFade.changeScene = infosTrigger.changeScene;
        CameraFade.noItem = infosTrigger.noItem;

        changeScene = true;
        targetMover.onlyOnDoubleClick = false;
        gm.mainCanvasGraphicRaycast.enabled = false;
    }

    /// <summary>
    /// Walks the active character to the trigger's position on its own: movement is frozen, the
    /// target is moved, a path is requested and input is disabled. Then the controller's
    /// WaitAutomaticMove coroutine runs. Because it is started on this component, StopCoroutines
    /// also stops it.
    /// </summary>
    public void ChangePosition(InfosTrigger infosTrigger)
    {
        CanMovePlayer(false);
        gm.targetPlayer.transform.position = infosTrigger.newPosition.transform.position;
        targetMover.UpdatePosition(infosTrigger.newPosition.transform.position);

        if (playerTimo.activeSelf)
            timoDestinationSetter.ai.onSearchPath();
        else
            clariceDestinationSetter.ai.onSearchPath();

        targetMover.onlyOnDoubleClick = false;
        gm.mainCanvasGraphicRaycast.enabled = false;

        if (playerTimo.activeSelf)
            StartCoroutine(timoPlayerController.WaitAutomaticMove());
        else
            StartCoroutine(claricePlayerController.WaitAutomaticMove());
    }

    /// <summary>
    /// With actv false, movement is frozen; with actv true, control is handed back. Either way the
    /// target snaps to the active character's position, so the character stops where it stands. A
    /// repath is requested only when a path exists, the walk direction is reset to 0, and any
    /// camera focus is released.
    /// </summary>
    public void CanMovePlayer(bool actv)
    {
        changeScene = !actv;
        targetMover.onlyOnDoubleClick = actv;
        gm.targetPlayer.transform.position = gm.activatedPlayer.transform.position;
        targetMover.UpdatePosition(gm.activatedPlayer.transform.position);

        if (playerTimo.activeSelf)
        {
            if (timoDestinationSetter.ai.hasPath)
                timoDestinationSetter.ai.onSearchPath();
            timoPlayerController.anim.SetFloat("direction", 0);
        }
        else
        {
            if (clariceDestinationSetter.ai.hasPath)
                clariceDestinationSetter.ai.onSearchPath();
            claricePlayerController.anim.SetFloat("direction", 0);
        }

        boundCamera.focusing = false;
    }

    /// <summary>
    /// Freezes the player, repaths unconditionally, then holds the camera where it is for 2
    /// seconds. Focus then restores input through CanMovePlayer(true), and it starts the ending
    /// when endGame is set.
    /// </summary>
    public void CatchChave()
    {
        CanMovePlayer(false);
        gm.targetPlayer.transform.position = gm.activatedPlayer.transform.position;
        targetMover.UpdatePosition(gm.activatedPlayer.transform.position);

        if (playerTimo.activeSelf)
            timoDestinationSetter.ai.onSearchPath();
        else
            clariceDestinationSetter.ai.onSearchPath();
        
        StartCoroutine(Focus(2f, gm.cam.transform.position));
    }

    /// <summary>
    /// Undoes the camera part of ChangeScene: bounding is turned back on and the camera recentres
    /// on the player.
    /// </summary>
    public void UpdateCameraPos()
    {
        changeScene = false;
        boundCamera.enabled = true;
        boundCamera.FocusPlayer();
    }

    /// <summary>
    /// Re-enables both controllers; ChangeWorld disables the active one while it teleports it.
    /// </summary>
    public void ActivePlayerController()
    {
        timoPlayerController.enabled = true;
        claricePlayerController.enabled = true;
    }

    /// <summary>
    /// actv true plays the leaving-the-book state with the entraLivro sound and turns the collider
    /// off. actv false clears that state, restores the collider and plays saiLivro. When neither
    /// character is active, nothing happens.
    /// </summary>
    public void PlayerChangeWorldAnim(bool actv)
    {
        if(playerTimo.activeSelf)
        {
            timoPlayerController.enabled = true;
            playerTimo.GetComponent<BoxCollider2D>().enabled = !actv;
            timoPlayerController.anim.SetBool("saindoLivro", actv);
            if (actv)
                timoPlayerController.audioScript.PlayEffect(SoundController.SoundEffects.entraLivro);
            else
                timoPlayerController.audioScript.PlayEffect(SoundController.SoundEffects.saiLivro);
        }
        else if(playerClarice.activeSelf)
        {
            claricePlayerController.enabled = true;
            playerClarice.GetComponent<BoxCollider2D>().enabled = !actv;
            claricePlayerController.anim.SetBool("saindoLivro", actv);
            if (actv)
                claricePlayerController.audioScript.PlayEffect(SoundController.SoundEffects.entraLivro);
            else
                claricePlayerController.audioScript.PlayEffect(SoundController.SoundEffects.saiLivro);
        }
    }

    /// <summary>
    /// The old world is deactivated and the new world's parent activated before
    /// AstarPath.active.Scan, so the graph is rebuilt from the new world's geometry. The active
    /// character is teleported rather than pathed to the spawn point. The target is moved there
    /// too, so the character doesn't walk back. Its controller stays disabled until
    /// ActivePlayerController or PlayerChangeWorldAnim enables it. worldNow and the sound state
    /// then follow the button's world.
    /// </summary>
    public void ChangeWorld(GameObject buttonWorld)
    {
        uiWorld = buttonWorld.GetComponent<UiWorldButton>();

        // worlds is indexed by (int)gm.worldNow, so each WORLD value must match its list position.
        gm.worlds[(int)gm.worldNow].SetActive(false);
        uiWorld.posWorld.parent.gameObject.SetActive(true);
        AstarPath.active.Scan();
        boundCamera.enabled = false;
        gm.targetPlayer.transform.position = uiWorld.posWorld.position;
        targetMover.UpdatePosition(uiWorld.posWorld.position);

        if (playerTimo.activeSelf)
        {
            timoAILerp.Teleport(uiWorld.posWorld.position);
            timoPlayerController.enabled = false;
            timoPlayerController.anim.SetFloat("direction", 0);
            uiWorld.PutMeInMyWorld(playerTimo);
            playerTimo.GetComponent<BoxCollider2D>().enabled = true;
        }
        else
        {
            clariceAILerp.Teleport(uiWorld.posWorld.position);
            claricePlayerController.enabled = false;
            claricePlayerController.anim.SetFloat("direction", 0);
            uiWorld.PutMeInMyWorld(playerClarice);
            playerClarice.GetComponent<BoxCollider2D>().enabled = true;
        }

        targetMover.onlyOnDoubleClick = false;
        gm.worldNow = uiWorld.worldButton;
        SoundController.instance.SetState(gm.worldNow);
        uiWorld = null;
    }

    /// <summary>
    /// Swaps characters in place. The outgoing animator gets changeCharacter before it is
    /// deactivated. The incoming character is teleported to the same spot with canMove false, and
    /// activatedPlayer is switched. The UI is placed at slot 0 when switching to Clarice and slot 1
    /// when switching to Timo. ActivePlayerMove gives control back once the swap animation
    /// finishes, and the graph is rescanned.
    /// </summary>
    public void ChangeCharacter()
    {
        CanMovePlayer(false);
        if (playerTimo.activeSelf)
        {
            timoPlayerController.anim.SetTrigger("changeCharacter");
            clariceAILerp.Teleport(playerTimo.transform.position);
            clariceAILerp.canMove = false;
            gm.targetPlayer.transform.position = playerTimo.transform.position;
            GameMaster.Instance.activatedPlayer = playerClarice;
            
            playerTimo.SetActive(false);
            playerClarice.SetActive(true);
            
            gm.uiController.CharacterUIPosition(0);
        }
        else
        {
            claricePlayerController.anim.SetTrigger("changeCharacter");
            timoAILerp.Teleport(playerClarice.transform.position);
            timoAILerp.canMove = false;
            gm.targetPlayer.transform.position = playerClarice.transform.position;
            gm.activatedPlayer = playerTimo;

            playerClarice.SetActive(false);
            gm.playerTimo.SetActive(true);

            gm.uiController.CharacterUIPosition(1);
        }
        
        StartCoroutine(ActivePlayerMove());
        AstarPath.active.Scan();
    }

    /// <summary>
    /// Waits 1 second, then polls layer 1 of the new active character's animator each frame while
    /// it is in the ClariceToTimo or TimoToClarice state. If neither state is playing after that
    /// second, control returns at once.
    /// </summary>
    IEnumerator ActivePlayerMove()
    {
        yield return new WaitForSeconds(1);
        while (gm.activatedPlayer.GetComponent<PlayerController>().anim.GetCurrentAnimatorStateInfo(1).IsName("ClariceToTimo") || gm.activatedPlayer.GetComponent<PlayerController>().anim.GetCurrentAnimatorStateInfo(1).IsName("TimoToClarice"))
            yield return new WaitForEndOfFrame();
        CanMovePlayer(true);
    }

    /// <summary>
    /// Picks the sprite for the active character, for example Triste gives index 1. The panel
    /// scales to one over 1 second with BackEaseOut. The hide tween is created in that tween's
    /// OnFinish, so after timeFeicao it collapses with BackEaseIn and is deactivated.
    /// </summary>
    public void CallEstado(FeicaoPersonagem feicao)
    {
        int feicaoScript = (int)feicao;
        if (gm.playerTimo.activeSelf == true)
            painelFeicao.GetComponent<Image>().sprite = FeicaoPersonagemTimo[feicaoScript];
        else
            painelFeicao.GetComponent<Image>().sprite = FeicaoPersonagemClarice[feicaoScript];
        
        painelFeicao.SetActive(true);

        var prop = new NightTweenParams()
            .Property(NTPropType.transformLocalScale, Vector3.one)
            .OnFinish(() =>
            {
                // Y of 0 flattens the panel vertically while keeping its width.
                Vector3 escondido = new Vector3(1, 0, 1);

                var propFinish = new NightTweenParams()
                    .Property(NTPropType.transformLocalScale, escondido)
                    .Delay(timeFeicao)
                    .OnFinish(() => 
                {
                    painelFeicao.SetActive(false);
                }).Ease(NightTween.EaseType.BackEaseIn);

                NightTween.Create(painelFeicao, 1, propFinish);

            }).Ease(NightTween.EaseType.BackEaseOut);

        NightTween.Create(painelFeicao, 1, prop);
    }

    /// <summary>
    /// The tutorial string is both the AppPrefs flag key and the LanguageManager word id. The flag
    /// is written only when the hide tween finishes, so a tutorial stopped before then shows again.
    /// In the Dinossauro world, the TutorialAcelerometer thought is also triggered.
    /// </summary>
    public void CallTutorial(string tutorial)
    {
        if (AppPrefs.HasKey(tutorial) && AppPrefs.GetInt(tutorial) == 1)
            return;

        if (gm.worldNow == WORLD.Dinossauro)
            gm.worldGO[(int)WORLD.Dinossauro].GetComponent<TutorialAcelerometer>().ActvPensamento();
            
        painelTutorial.SetActive(true);
        painelTutorial.GetComponentInChildren<Text>().text = LanguageManager.GetWord((int)LanguageDatabase.GAME, tutorial);

        var prop = new NightTweenParams()
            .Property(NTPropType.rectTransformAnchoredPosition, Vector2.zero)
            .OnFinish(() =>
            {
                // The hidden position is one panel height below the anchor, for example (0, -200)
                // for a panel 200 units tall; the panel slides there after timeFeicao.
                Vector2 escondido = new Vector3(0, painelTutorial.GetComponent<RectTransform>().rect.height * -1);

                var propFinish = new NightTweenParams()
                    .Property(NTPropType.rectTransformAnchoredPosition, escondido)
                    .Delay(timeFeicao)
                    .OnFinish(() =>
                    {
                        painelTutorial.SetActive(false);
                        AppPrefs.SetInt(tutorial, 1);
                    }).Ease(NightTween.EaseType.BackEaseIn);

                NightTween.Create(painelTutorial, 1, propFinish);

            }).Ease(NightTween.EaseType.BackEaseOut);

        NightTween.Create(painelTutorial, 1, prop);
    }

    public void Test()
    {
        CallEstado(FeicaoPersonagem.Feliz);
    }

    public void TestTutorial(string text)
    {
        CallTutorial(text);
    }

    /// <summary>
    /// Only Medieval, Dinossauro and Van have a tutorial key; any other world shows nothing.
    /// </summary>
    public void Tutorial()
    {
        switch(gm.worldNow)
        {
            case WORLD.Medieval:
                CallTutorial("txt_game_tutorial_1");
                break;
            case WORLD.Dinossauro:
                CallTutorial("txt_game_tutorial_2");
                break;
            case WORLD.Van:
                CallTutorial("txt_game_tutorial");
                break;
        }
    }
    
    /// <summary>
    /// Stops every coroutine started on this component, including Focus, ActivePlayerMove,
    /// StartEndGameCG and the WaitAutomaticMove started by ChangePosition; flags they already set
    /// are left as they are.
    /// </summary>
    public void StopCoroutines()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// A positive time waits for any earlier focus to end, locks the camera on focusPos for that
    /// many seconds, then restores the target, raycaster, camera lock and movement. A time of 0 or
    /// less first clears focusing so it doesn't wait on an earlier focus, and it leaves the camera
    /// locked with no restore. Both paths finish with the endGame check.
    /// </summary>
    public IEnumerator Focus(float time, Vector3 focusPos)
    {
        WaitForSeconds timeFocus = new WaitForSeconds(time);
        WaitForEndOfFrame frameWait = new WaitForEndOfFrame();

        if (time <= 0)
            if (boundCamera.focusing)
                boundCamera.focusing = false;

        while (boundCamera.focusing)
            yield return frameWait;

        boundCamera.focusing = true;
        gm.targetPlayer.SetActive(false);
        gm.mainCanvasGraphicRaycast.enabled = false;
        if (GameMaster.Instance.evntClick.currentObjectUI != null)
            GameMaster.Instance.evntClick.currentObjectUI.lockCamera = true;

        boundCamera.focusPos = focusPos;

        // The hold countdown starts only after click blocking ends, so blocked time is not counted
        // in the focus duration.
        while (gm.evntClick.blockClick)
            yield return frameWait;

        if (time > 0)
        {
            yield return timeFocus;
            GameMaster.Instance.targetPlayer.SetActive(true);
            if (GameMaster.Instance.evntClick.currentObjectUI != null)
                GameMaster.Instance.evntClick.currentObjectUI.lockCamera = false;
            GameMaster.Instance.mainCanvasGraphicRaycast.enabled = true;
            boundCamera.focusing = false;
            CanMovePlayer(true);
        }

        if (endGame && !endGameStarted)
            StartCoroutine(StartEndGameCG());                   
    }

    /// <summary>
    /// Sets or clears the camera lock right away, without touching the target or the raycaster; it
    /// finishes after one end-of-frame wait.
    /// </summary>
    public IEnumerator Focus(bool actv, Vector3 focusPos)
    {
        WaitForEndOfFrame frameWait = new WaitForEndOfFrame();

        if (actv)
        {
            boundCamera.focusing = true;
            if (GameMaster.Instance.evntClick.currentObjectUI != null)
                GameMaster.Instance.evntClick.currentObjectUI.lockCamera = true;
            boundCamera.focusPos = focusPos;
        }
        else
        {
            if (GameMaster.Instance.evntClick.currentObjectUI != null)
                GameMaster.Instance.evntClick.currentObjectUI.lockCamera = false;
            boundCamera.focusing = false;
        }

        yield return frameWait;
    }

    /// <summary>
    /// endGameStarted is set first, so a Focus that finishes during the sequence can't start a
    /// second copy. The hub button's spawn point is aimed at the active character's ending spot,
    /// and its onClick is invoked to travel there. The camera is then fixed on cameraFocus at z -10
    /// with an open-ended focus.
    /// </summary>
    IEnumerator StartEndGameCG()
    {
        endGameStarted = true;
        Debug.Log("ENDGAME");
        yield return new WaitForEndOfFrame();

        if (playerTimo.activeSelf)
            gm.uiController.btHub.GetComponent<UiWorldButton>().posWorld = endGameRefs.posTimo.transform;
        else
            gm.uiController.btHub.GetComponent<UiWorldButton>().posWorld = endGameRefs.posClarice.transform;

        gm.uiController.btHub.GetComponent<Button>().onClick.Invoke();

        endGameRefs.canvasWorldHUB.SetActive(false);
        yield return new WaitForSeconds(1f);

        Vector3 camPos = endGameRefs.cameraFocus.transform.position;
        camPos.z = -10;

        gm.cam.transform.position = camPos;
        StartCoroutine(Focus(0, camPos));

        // The splash screen is reused as a static backdrop: its script is disabled, it is made
        // fully opaque, and its activeGO children are hidden.
        endGameRefs.splashScreenScript.enabled = false;
        endGameRefs.splashScreenScript.gameObject.SetActive(true);
        endGameRefs.splashScreenScript.GetComponent<CanvasGroup>().alpha = 1;
        for (int i = 0; i < endGameRefs.splashScreenScript.activeGO.Count; i++)
        {
            endGameRefs.splashScreenScript.activeGO[i].SetActive(false);
        }

        endGameRefs.splashScreenScript.logoPraia.color = new Color(255, 255, 255, 0);
        endGameRefs.splashScreenScript.praiaGO.SetActive(true);
        endGameRefs.logoPraia.SetActive(false);
        endGameRefs.txtIniciaGame.SetActive(false);

        // Waits for the active character's layer-1 state to reach Idle before both characters are
        // placed.
        while (!gm.activatedPlayer.GetComponent<PlayerController>().anim.GetCurrentAnimatorStateInfo(1).IsName("Idle"))
            yield return new WaitForEndOfFrame();

        gm.evntClick.blockClick = true;
        playerTimo.transform.position = endGameRefs.posTimo.transform.position;
        playerClarice.transform.position = endGameRefs.posClarice.transform.position;

        // Whichever character was hidden is activated, so both appear. Only Clarice gets the
        // endgame trigger, and only when she was the hidden one. ResetTrigger clears any pending
        // changeCharacter.
        if (!playerClarice.activeSelf)
        {
            playerClarice.SetActive(true);
            claricePlayerController.anim.ResetTrigger("changeCharacter");
            clariceAILerp.canMove = false;
            claricePlayerController.anim.SetTrigger("endgame");
        }
        else
        {
            playerTimo.SetActive(true);
            timoPlayerController.anim.ResetTrigger("changeCharacter");
            timoAILerp.canMove = false;
        }

        timoPlayerController.anim.SetBool("cantMove", true);
        claricePlayerController.anim.SetBool("cantMove", true);
        yield return new WaitForSeconds(2.5f);
        // Timo faces direction 180 and Clarice 360; 1.5 seconds later Clarice turns to 180 and
        // plays reveal.
        timoPlayerController.anim.SetFloat("direction", 180);
        timoPlayerController.CheckSpriteSide(180);
        claricePlayerController.anim.SetFloat("direction", 360);
        claricePlayerController.CheckSpriteSide(360);

        yield return new WaitForSeconds(1.5f);
        claricePlayerController.CheckSpriteSide(180);
        claricePlayerController.anim.SetTrigger("reveal");
        
        yield return new WaitForSeconds(2);
        endGameRefs.pnEndGame.gameObject.SetActive(true);
        // Each fade adds Time.deltaTime * 2 per frame, so alpha goes from 0 to 1 in about 0.5
        // seconds, roughly 30 frames at 60 fps.
        while (endGameRefs.pnEndGame.alpha < 1)
        {
            endGameRefs.pnEndGame.alpha = Mathf.MoveTowards(endGameRefs.pnEndGame.alpha, 1, Time.deltaTime * 2);
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(2);
        Debug.Log("FOI CHAMADO AQUIIIIIIIII");
        // The sequence moves on only when endGameRefs.endRoutine is true, polled once per frame.
        StartCoroutine(endGameRefs.ChangeAlphaImgs());
        while (endGameRefs.endRoutine == false)
            yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // Uses timoEndSprite index 2 and, later, index 0, and clariceEndSprite indexes 2 and 3, so
        // those lists need at least 3 and 4 entries.
        endGameRefs.timoImg1.sprite = endGameRefs.timoEndSprite[2];
        endGameRefs.clariceImg1.sprite = endGameRefs.clariceEndSprite[2];
        yield return new WaitForSeconds(2);

        StartCoroutine(endGameRefs.ChangeAlphaImgs());
        while (endGameRefs.endRoutine == false)
            yield return new WaitForEndOfFrame();

        endGameRefs.cenaTalk.enabled = true;
        
        endGameRefs.timoImg1.sprite = endGameRefs.timoEndSprite[0];
        endGameRefs.clariceImg1.sprite = endGameRefs.clariceEndSprite[3];
        yield return new WaitForSeconds(2);

        StartCoroutine(endGameRefs.ChangeAlphaImgs());
        while (endGameRefs.endRoutine == false)
            yield return new WaitForEndOfFrame();

        yield return new WaitForSeconds(2);
        endGameRefs.cenaCredito.gameObject.SetActive(true);
        while (endGameRefs.cenaCredito.alpha < 1)
        {
            endGameRefs.cenaCredito.alpha = Mathf.MoveTowards(endGameRefs.cenaCredito.alpha, 1, Time.deltaTime * 2);
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(2);
        // Crossfades two credit pages at the same rate. The loop stops as soon as either reaches
        // its limit, which for 1 and 0 starting values happens on the same frame.
        while (endGameRefs.livroCred0.alpha > 0 && endGameRefs.livroCred1.alpha < 1)
        {
            endGameRefs.livroCred0.alpha = Mathf.MoveTowards(endGameRefs.livroCred0.alpha, 0, Time.deltaTime * 2);
            endGameRefs.livroCred1.alpha = Mathf.MoveTowards(endGameRefs.livroCred1.alpha, 1, Time.deltaTime * 2);
            yield return new WaitForEndOfFrame();
        }

        StartCoroutine(endGameRefs.ShowCredits());
        while (endGameRefs.endRoutine == false)
            yield return new WaitForEndOfFrame();


        yield return new WaitForEndOfFrame();
        while (endGameRefs.livroCred1.alpha > 0 && endGameRefs.livroCred2.alpha < 1)
        {
            endGameRefs.livroCred1.alpha = Mathf.MoveTowards(endGameRefs.livroCred1.alpha, 0, Time.deltaTime * 2);
            endGameRefs.livroCred2.alpha = Mathf.MoveTowards(endGameRefs.livroCred2.alpha, 1, Time.deltaTime * 2);
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(5);
        endGameRefs.cenaFim.gameObject.SetActive(true);
        while (endGameRefs.cenaFim.alpha < 1)
        {
            endGameRefs.cenaFim.alpha = Mathf.MoveTowards(endGameRefs.cenaFim.alpha, 1, Time.deltaTime * 2);
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(2);
        // objsFim[0] and objsFim[2] must carry a CanvasGroup; objsFim[1] is only activated.
        while (endGameRefs.objsFim[0].GetComponent<CanvasGroup>().alpha < 1)
        {
            endGameRefs.objsFim[0].GetComponent<CanvasGroup>().alpha = Mathf.MoveTowards(endGameRefs.objsFim[0].GetComponent<CanvasGroup>().alpha, 1, Time.deltaTime * 2);
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(2);
        endGameRefs.objsFim[1].SetActive(true);

        yield return new WaitForSeconds(2);
        while (endGameRefs.objsFim[2].GetComponent<CanvasGroup>().alpha < 1)
        {
            endGameRefs.objsFim[2].GetComponent<CanvasGroup>().alpha = Mathf.MoveTowards(endGameRefs.objsFim[2].GetComponent<CanvasGroup>().alpha, 1, Time.deltaTime * 2);
            yield return new WaitForEndOfFrame();
        }

        // Stores GameUtils.SafeHashCode of this number's decimal string under a fixed AppPrefs
        // key, and this happens only once the final screen has faded in.
        int m_SId = 40993;
        AppPrefs.SetInt("_norvaroTeam_", GameUtils.SafeHashCode(m_SId.ToString()));

        yield return new WaitForSeconds(2);

        // gm.Reset ends the ending sequence.
        gm.Reset();
    }

   /// <summary>
   /// Starts the ending at once without waiting for a Focus to finish; endGameStarted, set inside,
   /// keeps a later Focus from starting it again.
   /// </summary>
   public void DEBUG_CALL_STARTENDGAMECG()
    {
        endGame = true;
        StartCoroutine(StartEndGameCG());
    }
    #endregion
}
