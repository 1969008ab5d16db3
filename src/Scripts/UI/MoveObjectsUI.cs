using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Works as a state machine keyed on status. clickedGO must be set before the component is enabled,
/// because OnEnable reads its ChaveClass first.
/// </summary>
public class MoveObjectsUI : MonoBehaviour {
    /// <summary>
    /// These are the directions MoveSide can pick, and each one selects a 1.5-unit offset from the
    /// player.
    /// </summary>
    private enum DirectionItem {
        baixo = 0,
        baixo_direita = 1,
        direita = 2,
        cima_direita = 3,
        cima_esquerda = 4,
        esquerda = 5,
        baixo_esquerda = 6,
    }

    /// <summary>
    /// The value is kept between calls, so an angle that falls in a gap of MoveSide's ranges reuses
    /// the last direction.
    /// </summary>
    private DirectionItem direcaoAtual = DirectionItem.direita;

    /// <summary>
    /// Index into delta for the next tilt target; it wraps to 0 after the last entry.
    /// </summary>
    private int current;
    /// <summary>
    /// Target scale that DetermineScale sets from the object's weight and ScaleObject approaches
    /// one step at a time.
    /// </summary>
    private Vector2 scaleTo;

    public AudioClip chaveEnviado;
    public Vector3 posReset;
    [HideInInspector]
    public bool activeResPos;

    [SerializeField]
    private GraphicRaycaster m_Raycaster;

    [SerializeField]
    private EventSystem m_EventSystem;
    private PointerEventData m_PointerEventData;

    [SerializeField]
    private GameObject player;

    [SerializeField]
    private GameMaster gameMaster;

    [SerializeField]
    private List<GameObject> tweenGO;
    [SerializeField]
    private GameObject tweenMove;

    /// <summary>
    /// Becomes true once the slide-back in ResetPositionObj gets within 20 canvas units of its
    /// target; DesactiveThis clears it.
    /// </summary>
    [SerializeField]
    private bool resetPosBool;

    public NightTween.EaseType ease;

    public GameObject bookWorld;
    public GameObject clickedGO;
    public GameObject uiShadowGO;
    /// <summary>
    /// Serves as the MoveTowards step in world units per touch move, as the scale rate per second,
    /// and, passed to ShadowObjectUI, as the base of the shadow's drift rate.
    /// </summary>
    private float speed = 3f;
    public bool objVoa;
    public bool lockCamera;

    /// <summary>
    /// Tilt angles in degrees around z, visited in turn. The list must hold at least one entry, or
    /// Tilt throws on delta[current].
    /// </summary>
    public List<float> delta;
    /// <summary>
    /// World point where the drop animation lands. FloatObject keeps it on the UI's own position,
    /// so a drop while trailing the player sinks in place.
    /// </summary>
    public Vector2 lastTouchPosition;

    private Vector2 temp;
    private Vector2 velocity;
    private RectTransform CanvasRect;
    private Vector2 ViewportPosition;
    private Vector2 WorldObject_ScreenPosition; //now you can set the position of the ui element

    private RectTransform rectTransform;
    // Outros itens
    private Animator animPlayer;
    private float direction;
    /// <summary>
    /// Set once a one-shot sequence (MoveDown or a reset) has started, so Resume stops dispatching
    /// the per-tick steps that check it.
    /// </summary>
    private bool onStart;
    private InputAccelerometer inputAccelerometer;
    private ChaveClass chaveClass;
    private SpriteRenderer spriteRenderer;
    private BoxCollider2D boxCollider2D;
    private ChavePosition chavePosition;
    private bool overMenu; //Checa se está sobre o menu

    /// <summary>
    /// Counts blocked drops of an object that does not follow the player. Once it exceeds 3, the
    /// next blocked drop sends the object to the player instead of sliding it back.
    /// </summary>
    private float tryingReset;
    /// <summary>
    /// Current phase; Desligado makes Resume return without doing anything.
    /// </summary>
    public itemStatus status;
    private void OnEnable() {
        // An object already placed in a lock is just re-shown, and the UI closes at once, skipping
        // all the setup below.
        if (clickedGO.GetComponent<ChaveClass>().cadeadoIN) {
            ObjectInCadeado();
            return;
        }
        // Cached here because Tilt, ResetPositionObj and MoveDown all move this RectTransform.
        rectTransform = gameObject.GetComponent<RectTransform>();
        CanvasRect = transform.parent.GetComponent<RectTransform>();
        //Pega os scripts do player
        animPlayer = player.GetComponentInChildren<Animator>();

        // PosWorldInCavas also stores its result in WorldObject_ScreenPosition, which is the value
        // used on the next line.
        temp = PosWorldInCavas(clickedGO.transform.position);
        rectTransform.anchoredPosition = WorldObject_ScreenPosition;
        GetComponent<Image>().SetNativeSize();

        //Define tamanho do ui response ao tamanho do móvel
        Vector2 rect = GetComponent<RectTransform>().sizeDelta;
        Debug.Log(rect);
        // Scales the native sprite size by the object's scale; for example, a 100x80 sprite on an
        // object scaled (2, 1) becomes 200x80.
        rect.x = clickedGO.transform.localScale.x * (rect.x);
        rect.y = clickedGO.transform.localScale.y * (rect.y);
        GetComponent<RectTransform>().sizeDelta = rect;
        transform.eulerAngles = Vector3.zero;

        // Activating the shadow runs its OnEnable, which zeroes its speed, so the speed has to be
        // assigned after this line.
        uiShadowGO.SetActive(true);
        uiShadowGO.GetComponent<ShadowObjectUI>().speed = speed;

        // Starts the self-repeating tilt, and clearing onStart lets Resume dispatch steps again.
        Tilt();
        onStart = false;
    }
    /// <summary>
    /// Runs during DesactiveThis's SetActive(false). It destroys the tilt tweens so their OnFinish
    /// stops restarting Tilt, and it clears activeResPos for the next use.
    /// </summary>
    private void OnDisable() {

        // Walks from the end so that each removal leaves the indices still to be visited
        // unchanged.
        for (int i = tweenGO.Count - 1; i >= 0; i--) {
            if (tweenGO[i])
                Destroy(tweenGO[i]);
            tweenGO.Remove(tweenGO[i]);
        }
        activeResPos = false;
    }
    /// <summary>
    /// Resolves references once. The shadow is created as a sibling and moved to one index before
    /// this object, so it draws behind the UI image.
    /// </summary>
    void Awake() {
        gameMaster = GameMaster.Instance;

        CanvasRect = transform.parent.GetComponent<RectTransform>();
        m_Raycaster = transform.parent.GetComponent<GraphicRaycaster>();
        m_EventSystem = GameObject.FindWithTag("EventSystem").GetComponent<EventSystem>();
        player = GameMaster.Instance.playerTimo;

        //Instancia 
        uiShadowGO = Instantiate(Resources.Load("Prefebs/UI_MovingObject_Shadow"), transform.position, transform.rotation, transform.parent) as GameObject;
        uiShadowGO.GetComponent<ShadowObjectUI>().uiMovableTransf = transform;
        uiShadowGO.transform.SetSiblingIndex(transform.GetSiblingIndex() - 1);
        //Pega infos do toque da tela
        m_PointerEventData = new PointerEventData(m_EventSystem);

        // Resume is the GameMaster callback that drives all per-tick movement of this UI.
        gameMaster.Resume += Resume;

    }

    //Faz os orbs balancearem
    public void Tilt() {
        // Tweens the z rotation to the next delta angle over 3 seconds, and OnFinish calls Tilt
        // again for an endless swing; for example, delta {5, -5} alternates between 5 and -5
        // degrees.
        Vector3 tilt = rectTransform.localEulerAngles;
        tilt = new Vector3(tilt.x, tilt.y, delta[current]);
        NightTweenParams parms = new NightTweenParams().Property(NTPropType.transformEulerAngles, tilt)
            .OnFinish(Tilt)
            .Ease(ease);
        GameObject nghtTween = NightTween.Create(this.gameObject, 3, parms);
        // Each tween is tracked so that OnDisable and MoveDown can destroy it and end the loop.
        tweenGO.Add(nghtTween);
        current++;
        if (current >= delta.Count) {
            current = 0;
        }
    }

    //Funções de touch
    public void ClickedObjectUI() {
        // Touch entry point that switches the per-tick step to following the finger.
        objVoa = false;
        status = itemStatus.SeguindoTouch;
    }
    /// <summary>
    /// Called every tick by GameMaster. While this UI and the player are active, it dispatches one
    /// step by status; if the player is hidden, it forces a slide-back.
    /// </summary>
    void Resume() {
        if (status == itemStatus.Desligado) return;
        if (this.gameObject.activeSelf && player.activeSelf) {
            if (!activeResPos) {
                // onStart blocks re-dispatch once MoveDown or a reset has begun, so that coroutine
                // is not started again on every tick.
                if (clickedGO && !onStart) {

                    if (status == itemStatus.SeguindoPlayer) {
                        FloatObject();
                    } else if (status == itemStatus.SeguindoTouch) {
                        FollowMouse();
                    } else if (status == itemStatus.Desligando) {
                        onStart = true;
                        StartCoroutine(MoveDown(lastTouchPosition));
                    } else if (status == itemStatus.Reset) {
                        onStart = true;
                        ResetPositionObj();
                    }
                }
            } else {
                if (!activeResPos) StopAllCoroutines();
                onStart = true;
                status = itemStatus.Reset;
                activeResPos = true;
                ResetPositionObj();
            }
        } else if (!player.activeSelf) {
            if (!activeResPos) StopAllCoroutines();
            onStart = true;
            status = itemStatus.Reset;
            activeResPos = true;
            ResetPositionObj();
        }

    }
    void FollowMouse() {
        // Moves only on ticks where the first touch moved.
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved) {
            //Pega a posição do mouse na cena
            Vector3 clickedPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);

            DetermineScale(clickedGO);
            StartCoroutine(ScaleObject());
            //Movimenta-se em direção ao Mouse
            this.transform.position = Vector2.MoveTowards(transform.position, clickedPos, speed);
            m_PointerEventData.position = Camera.main.WorldToScreenPoint(this.transform.position);

            List<RaycastResult> results = new List<RaycastResult>();
            // Raycasts the canvas at the UI's own screen point. overMenu ends true only if a hit
            // is a book tab without a UiWorldButton, and it stays unchanged when nothing is hit.
            m_Raycaster.Raycast(m_PointerEventData, results);
            foreach (RaycastResult result in results) {
                if (result.gameObject.tag == "BookUIChangeWorld" && !result.gameObject.GetComponent<UiWorldButton>()) {
                    if (!gameMaster.uiController.pnWorldLivros.activeSelf) {
                        // Opens the book list as soon as the dragged item hovers over it.
                        gameMaster.uiController.AtivaListaLivros();
                    }
                    overMenu = true;
                    break;
                }
                else {
                    overMenu = false;
                }
            }
        }
        // Checked on every tick, not only on moves, so lifting a finger that is not moving still
        // ends the drag.
        if (Input.touchCount > 0) {
            Touch touch1 = Input.GetTouch(0);
            if (touch1.phase == TouchPhase.Ended) {
                // The release point becomes the target that MoveDown sinks toward.
                lastTouchPosition = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                status = itemStatus.Desligando;
            }
        }
    }
    Vector3 MoveSide() {
        // Maps the animator's direction angle to a DirectionItem and returns a point 1.5 units
        // from the player's local position in that direction. For example, 180 gives esquerda and
        // player + (-1.5, 0, 0), and 250 gives baixo_esquerda and player + (-1.5, -1.5, 0). Angles
        // below 68, including negative ones, give cima_direita; 68 to 113 matches no branch, and
        // no range picks baixo.
        direction = animPlayer.GetFloat("direction");
        Vector3 posFloat = player.transform.localPosition;

        //Determina a Direção Atual
        if (direction < 68f) {
            direcaoAtual = DirectionItem.cima_direita;
        } else if (direction >= 113f && direction < 158f) {
            direcaoAtual = DirectionItem.cima_esquerda;
        } else if (direction >= 158f && direction < 203f) {
            direcaoAtual = DirectionItem.esquerda;
        } else if (direction >= 203f && direction < 293f) {
            direcaoAtual = DirectionItem.baixo_esquerda;
        } else if (direction >= 293f && direction < 338f) {
            direcaoAtual = DirectionItem.baixo_direita;
        } else if (direction >= 338f) {
            direcaoAtual = DirectionItem.direita;
        }

        //Define A posição
        switch (direcaoAtual) {
            case DirectionItem.baixo:
            posFloat += (-Vector3.up) * 1.5f;
            break;
            case DirectionItem.baixo_direita:
            posFloat += (Vector3.right - Vector3.up) * 1.5f;
            break;
            case DirectionItem.baixo_esquerda:
            posFloat += (Vector3.left - Vector3.up) * 1.5f;
            break;
            case DirectionItem.cima_direita:
            posFloat += (Vector3.right + Vector3.up) * 1.5f;
            break;
            case DirectionItem.cima_esquerda:
            posFloat += (Vector3.left + Vector3.up) * 1.5f;
            break;
            case DirectionItem.direita:
            posFloat += (Vector3.right) * 1.5f;
            break;
            case DirectionItem.esquerda:
            posFloat += (Vector3.left) * 1.5f;
            break;
            default:
            posFloat += (Vector3.right + Vector3.up) * 1.5f;
            break;
        }
        return posFloat;
    }
    /// <summary>
    /// Runs each tick while status is SeguindoPlayer.
    /// </summary>
    void FloatObject() {
        //Define a direção
        Vector3 posFloat = MoveSide();

        DetermineScale(clickedGO);
        StartCoroutine(ScaleObject());

        //Faz o objeto ir a direção do player
        if (!lockCamera) {
            // SmoothDamp with a smooth time of six frames' worth of deltaTime makes the UI catch
            // up quickly; with lockCamera set, it snaps straight to the point.
            this.transform.position = Vector2.SmoothDamp(transform.position, posFloat, ref velocity, Time.deltaTime * 6f);
        }
        else {
            this.transform.position = posFloat;
        }
        // Keeps the drop target on the UI, so a change to Desligando sinks it where it is.
        lastTouchPosition = transform.position;
    }


    public void EndClick() {
        // Finishes a drop, and is reached at the end of MoveDown. It finds the world point under
        // the UI and lets a book tab take the object. If the object belongs to the current world,
        // it is placed there; otherwise it is sent back. Finally this UI is hidden.
        inputAccelerometer = clickedGO.GetComponent<InputAccelerometer>();
        chaveClass = clickedGO.GetComponent<ChaveClass>();
        spriteRenderer = clickedGO.GetComponent<SpriteRenderer>();
        boxCollider2D = clickedGO.GetComponent<BoxCollider2D>();
        chavePosition = clickedGO.GetComponent<ChavePosition>();

        bool reset = false;

        Vector3 pos;
        // pos is the world point under the UI's current screen position; its z is then fixed at
        // -0.5.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, Camera.main.WorldToScreenPoint(transform.position), Camera.main, out pos);
        pos.z = -0.5f;
        if (clickedGO && !Camera.main.GetComponent<CameraFade>().isFading) {
            if (objVoa) {
                objVoa = false;
            }
            m_PointerEventData.position = GameMaster.Instance.cam.WorldToScreenPoint(this.transform.position);

            List<RaycastResult> results = new List<RaycastResult>();
            m_Raycaster.Raycast(m_PointerEventData, results);
            bool isCristalMenu = false;
            // Stops at the first enabled world book button and hands the object to it.
            // isCristalMenu ends true only when there were hits and none of them was such a
            // button.
            foreach (RaycastResult result in results) {
                Debug.Log(result.gameObject.name);
                if (result.gameObject.tag == "BookUIChangeWorld" && result.gameObject.GetComponent<UiWorldButton>() && result.gameObject.GetComponent<Button>().enabled) {
                    gameMaster.soundController.PlayAudio(chaveEnviado);
                    bookWorld = result.gameObject;
                    bookWorld.GetComponent<UiWorldButton>().PutMeInMyWorld(clickedGO);
                    if (!gameMaster.uiController.pnWorldLivros.activeSelf) {
                        gameMaster.uiController.AtivaListaLivros();
                    }
                    isCristalMenu = false;
                    break;
                }
                else {
                    isCristalMenu = true;
                }
            }
            // Dropping elsewhere on the UI while the book list is showing makes the same call that
            // opened it.
            if (isCristalMenu && gameMaster.uiController.pnWorldLivros.activeSelf) {
                gameMaster.uiController.AtivaListaLivros();
            }
            // The object's world matches the current one, so it is placed at the drop point unless
            // something blocks it.
            if (chaveClass.worldNow == gameMaster.worldNow) {
                clickedGO.transform.position = pos;
                gameMaster.soundController.PlayAudio(gameMaster.evntClick.clickItem);
                // Anything overlapping the object's collider bounds at the new spot is tested.
                // Hits on layers 10, 11 or 14, or a lock that already holds an object, block the
                // drop.
                Collider2D[] detect = Physics2D.OverlapAreaAll(boxCollider2D.bounds.min, boxCollider2D.bounds.max);
                if (detect.Length > 0) {
                    bool breakFunction = false;
                    for (int i = 0; i < detect.Length; i++) {
                        //Testa se o local não A colisão
                        if (detect[i].gameObject != clickedGO && (detect[i].gameObject.layer == 11 || detect[i].gameObject.layer == 10 || detect[i].gameObject.layer == 14)) {
                            // An object that does not follow the player slides back and returns
                            // early up to four times, keeping this UI open; the slide ends in
                            // MoveDown and a new EndClick. With tryingReset at 0 to 3 it slides
                            // back each time, and the next blocked drop (4 > 3) sets reset and
                            // zeroes the counter. An object that follows the player is reset at
                            // once.
                            if (!chaveClass.seguindoPlayer) {
                                if (tryingReset > 3) {
                                    reset = true;
                                    tryingReset = 0;
                                }
                                else {
                                    ResetPositionObj();
                                    breakFunction = true;
                                    tryingReset++;
                                }
                            }
                            else {
                                reset = true;
                            }
                            break;
                        } else if (detect[i].gameObject.GetComponent<CadeadoClass>() && detect[i].gameObject.GetComponent<CadeadoClass>().hasPlacedObject) {
                            //Checa se o objeto segue o player
                            if (!chaveClass.seguindoPlayer) {
                                if (tryingReset > 3) {
                                    reset = true;
                                    tryingReset = 0;
                                }
                                else {
                                    ResetPositionObj();
                                    breakFunction = true;
                                    tryingReset++;
                                }
                            }
                            else {
                                reset = true;
                            }
                            break;
                        }
                    }
                    if (breakFunction) {
                        return;
                    }
                }
                if (player.GetComponent<PlayerController>().passiveGO == clickedGO) {
                    player.GetComponent<PlayerController>().passiveGO = null;
                }
                //Reseta o objeto no jogador

                if (!inputAccelerometer) {
                    spriteRenderer.enabled = true;
                }
                else {
                    clickedGO.transform.GetChild(0).gameObject.SetActive(true);
                    inputAccelerometer.enabled = true;
                    clickedGO.transform.eulerAngles = Vector3.zero;
                }
                if (chaveClass.contorno) chaveClass.contorno.enabled = true;
                // A fire or water object gets its effect object back, and the matching icon child
                // of this UI (the first for fire, the second for water) is hidden.
                if (chaveClass.fire && chaveClass.fireObject != null) {
                    chaveClass.fireObject.SetActive(true);
                    transform.GetChild(0).gameObject.SetActive(false);
                }
                else if (chaveClass.fullWater && chaveClass.waterObject != null) {
                    chaveClass.waterObject.SetActive(true);
                    transform.GetChild(1).gameObject.SetActive(false);
                }

                // A collider on the object's first child is re-enabled too when one exists.
                if (clickedGO.transform.childCount > 0 && clickedGO.transform.GetChild(0).GetComponentInChildren<BoxCollider2D>()) {
                    clickedGO.transform.GetChild(0).GetComponentInChildren<BoxCollider2D>().enabled = true;
                }

                //Ativa o box collider 2d do objeto se existir
                boxCollider2D.enabled = true;
            }
            else {
                // The object belongs to another world, so it first goes back to its saved
                // position.
                if (player.GetComponent<PlayerController>().passiveGO == clickedGO) {
                    player.GetComponent<PlayerController>().passiveGO = null;
                }

                clickedGO.transform.position = clickedGO.GetComponent<ChavePosition>().posAtual;
                clickedGO.GetComponent<ChavePosition>().posLocal = clickedGO.transform.localPosition;
                //Verifica se mudou de mundo
                if (chavePosition.changingWorld) {
                    if (!inputAccelerometer) {
                        spriteRenderer.enabled = true;
                    }
                    else {
                        clickedGO.transform.GetChild(0).gameObject.SetActive(true);
                        inputAccelerometer.enabled = true;
                        clickedGO.transform.eulerAngles = Vector3.zero;
                    }
                    if (chaveClass.contorno) chaveClass.contorno.enabled = true;
                    if (chaveClass.fire && chaveClass.fireObject != null) {
                        chaveClass.fireObject.SetActive(true);
                        transform.GetChild(0).gameObject.SetActive(false);
                    }
                    else if (chaveClass.fullWater && chaveClass.waterObject != null) {
                        chaveClass.waterObject.SetActive(true);
                        transform.GetChild(1).gameObject.SetActive(false);
                    }

                    if (clickedGO.transform.childCount > 0 && clickedGO.transform.GetChild(0).GetComponentInChildren<BoxCollider2D>()) {
                        clickedGO.transform.GetChild(0).GetComponentInChildren<BoxCollider2D>().enabled = true;
                    }

                    chavePosition.changingWorld = false;
                    boxCollider2D.enabled = true;
                    clickedGO.GetComponent<ChavePosition>().SavePos();
                }
                else {
                    chaveClass.worldNow = gameMaster.worldNow;
                    clickedGO.transform.position = pos;
                    gameMaster.evntClick.ResetToPlayer(clickedGO);
                    boxCollider2D.enabled = false;
                }
            }
        }
        // During a camera fade all of the above is skipped, and the object is instead restored to
        // its saved position and re-shown.
        if (Camera.main.GetComponent<CameraFade>().isFading) {
            clickedGO.transform.position = clickedGO.GetComponent<ChavePosition>().posAtual;
            player.GetComponent<PlayerController>().passiveGO = null;
            if (!inputAccelerometer) {
                spriteRenderer.enabled = true;
            }
            else {
                clickedGO.transform.GetChild(0).gameObject.SetActive(true);
                inputAccelerometer.enabled = true;
                clickedGO.transform.eulerAngles = Vector3.zero;
            }
            if (chaveClass.contorno) chaveClass.contorno.enabled = true;
            if (chaveClass.fire && chaveClass.fireObject != null) {
                chaveClass.fireObject.SetActive(true);
                transform.GetChild(0).gameObject.SetActive(false);
            }
            else if (chaveClass.fullWater && chaveClass.waterObject != null) {
                chaveClass.waterObject.SetActive(true);
                transform.GetChild(1).gameObject.SetActive(false);
            }

            if (clickedGO.transform.childCount > 0 && clickedGO.transform.GetChild(0).GetComponentInChildren<BoxCollider2D>()) {
                clickedGO.transform.GetChild(0).GetComponentInChildren<BoxCollider2D>().enabled = true;
            }

            //Ativa o box collider 2d do objeto se existir
            boxCollider2D.enabled = true;
        }

        //Desativa Esse componente
        DesactiveThis();
        // Runs after DesactiveThis has already hidden the UI and notified evntClick; only
        // clickedGO is touched here.
        if (reset) {//Reseta se estiver embaixo de uma colisão
            gameMaster.evntClick.ResetToPlayer(clickedGO);
        }
        else//Salva a posição local antes de desativar o movableUI
        {
            clickedGO.GetComponent<ChavePosition>().posLocal = clickedGO.transform.localPosition;
            clickedGO.GetComponent<ChavePosition>().SavePos();
        }

    }

    //Pega os dados da posição do ui para coordenadas do mundo

    Vector2 PosWorldInCavas(Vector2 pos) {
        // Maps a world point to canvas coordinates centred on the canvas middle: the viewport
        // value from 0 to 1, times the canvas size, minus half the size. For example, a 1920x1080
        // canvas and viewport (0.75, 0.5) give (480, 0).
        ViewportPosition = Camera.main.WorldToViewportPoint(pos);
        WorldObject_ScreenPosition = new Vector2(((ViewportPosition.x * CanvasRect.sizeDelta.x) - (CanvasRect.sizeDelta.x * 0.5f)),
       ((ViewportPosition.y * CanvasRect.sizeDelta.y) - (CanvasRect.sizeDelta.y * 0.5f)));

        return WorldObject_ScreenPosition;
    }

    public void ResetPositionObj() {
        // Called every tick while a reset runs.
        activeResPos = true;
        posReset = clickedGO.GetComponent<ChavePosition>().posAtual;
        uiShadowGO.SetActive(true);
        uiShadowGO.GetComponent<ShadowObjectUI>().speed = speed;
        StartCoroutine(ScaleObject());
        if (!resetPosBool) {
            // Each call moves the UI a deltaTime*5 fraction of the remaining way to the object's
            // saved position. Once it is within 20 canvas units, MoveDown is started to sink it
            // onto that point, provided tweenMove is unset.
            if (Vector2.Distance(rectTransform.anchoredPosition, PosWorldInCavas(posReset)) > 20f) {
                rectTransform.anchoredPosition = Vector2.Lerp(rectTransform.anchoredPosition, PosWorldInCavas(posReset), Time.deltaTime * 5);
            }
            else {
                resetPosBool = true;
            }
        }
        if (resetPosBool && !tweenMove) {
            StartCoroutine(MoveDown(posReset));
        }
    }

    void DetermineScale(GameObject obj) {

        // Heavier weights shrink more: Peso1 keeps 1, Peso2 gives 0.9 and Peso3 gives 0.8. Any
        // other weight leaves scaleTo as it was.
        switch (obj.GetComponent<ChaveClass>().pesoObject) {
            case InfosItem.Peso.Peso1:
            scaleTo = Vector2.one;
            break;
            case InfosItem.Peso.Peso2:
            scaleTo = new Vector2(0.9f, 0.9f);
            break;
            case InfosItem.Peso.Peso3:
            scaleTo = new Vector2(0.8f, 0.8f);
            break;
        }
    }
    IEnumerator ScaleObject() {

        // This step runs as soon as the coroutine starts, which then waits for one frame end and
        // stops. Each call is therefore one step of at most deltaTime*speed, and calling it every
        // tick produces the gradual change.
        transform.localScale = Vector3.MoveTowards(transform.localScale, scaleTo, Time.deltaTime * speed);
        yield return new WaitForEndOfFrame();
    }
    IEnumerator MoveDown(Vector2 posWorld) {
        // Final drop animation. It kills the tilt, straightens the UI over 0.5 s, then shrinks it
        // to 0.7 while keeping it pinned over the world target, and ends in EndClick.
        if (!activeResPos) { status = itemStatus.Desligando; }
        Vector2 smallScale = new Vector2(0.7f, 0.7f);
        // Destroying the tilt tweens also stops their OnFinish from starting a new one.
        for (int i = 0; i < tweenGO.Count; i++) {
            if (tweenGO[i] != null) {
                Destroy(tweenGO[i]);
            }
        }
        tweenGO.Clear();
        Vector3 myEuler = rectTransform.localEulerAngles;
        myEuler = Vector3.zero;
        NightTweenParams parms = new NightTweenParams().Property(NTPropType.transformEulerAngles, myEuler)
          .OnUpdate(
            () => {
                // While the UI hovers over a menu, it is not pulled back to the world point.
                if (!overMenu) {
                    rectTransform.anchoredPosition = PosWorldInCavas(posWorld);
                }
                })
          .Ease(ease);
        GameObject nghtTween = NightTween.Create(this.gameObject, 0.5f, parms);

        // Loops until the tween GameObject compares equal to null, which means it has been
        // destroyed.
        while (nghtTween != null) {
            yield return new WaitForEndOfFrame();
        }
        // Shrinks at speed per second; for example, from scale 1 at speed 3 the 0.3 gap takes
        // about 0.1 s.
        while (transform.localScale.x > smallScale.x) {
            if (!overMenu) {
                rectTransform.anchoredPosition = PosWorldInCavas(posWorld);
            }
            transform.localScale = Vector3.MoveTowards(transform.localScale, smallScale, Time.deltaTime * speed);
            yield return new WaitForEndOfFrame();
        }
        EndClick();
    } //Função final

    void DesactiveThis() {
        // Closes the UI. SetActive(false) runs OnDisable at once, which destroys the tweens and
        // clears activeResPos, and the rest of this method still runs. chaveClass must already be
        // set, as EndClick and ObjectInCadeado both ensure.
        bookWorld = null;
        Debug.Log(gameObject.name);
        if (gameMaster.evntClick.currentObjectUI == this)
            gameMaster.evntClick.currentObjectUI = null;
        gameObject.SetActive(false);
        uiShadowGO.SetActive(false);
        resetPosBool = false;
        overMenu = false;
        chaveClass.resetinPos = false;
        // Desligado makes later Resume calls return early until the UI is used again.
        status = itemStatus.Desligado;
        // evntClick is told only after this UI's own state has been cleared.
        gameMaster.evntClick.EndClick();
    }
    // Caso o item seja colocado em um cadeado
    void ObjectInCadeado() {
        // chaveClass is fetched here as well because DesactiveThis writes to it.
        inputAccelerometer = clickedGO.GetComponent<InputAccelerometer>();
        chaveClass = clickedGO.GetComponent<ChaveClass>();
        spriteRenderer = clickedGO.GetComponent<SpriteRenderer>();
        //Ativa palpite
        if (!inputAccelerometer) {
            spriteRenderer.enabled = true;
        }
        else {
            clickedGO.transform.GetChild(0).gameObject.SetActive(true);
            inputAccelerometer.enabled = true;
            clickedGO.transform.eulerAngles = Vector3.zero;
        }
        DesactiveThis();
    }
}
