/*
 * Implements a puzzle slot that accepts key objects carrying ChaveClass, the player as a weight,
 * or an NPC, and then opens or toggles the objects in its unlock list. A key entering the trigger
 * is matched against perfectObject or tested by NeedCondition and CheckObj. It is then snapped
 * onto posObj with a one-second NightTween whose finish callback starts UnlockItens. UnlockItens
 * may play the FocusPoint camera move before CheckUnlock acts on the targets. Progress is written
 * to AppPrefs by Save as statusResolvido codes 0 to 3, and Start either locks the targets down
 * (status 0) or replays the stored state through Load. Init must run before the trigger handlers,
 * because they use the components, blockPassage and eventClick it caches.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CadeadoClass : MonoBehaviour {

    [Space(10)]
    public List<InfosItem.TypeObj> typeAccepted = new List<InfosItem.TypeObj>();
    public List<InfosItem.Peso> pesoAccepted = new List<InfosItem.Peso>();
    public List<InfosItem.Cor> corAccepted = new List<InfosItem.Cor>();
    public List<InfosItem.Formato> formatoAccepted = new List<InfosItem.Formato>();

    /// <summary>
    /// When set, only this exact GameObject is accepted and the attribute lists are bypassed.
    /// Acceptance then saves status 2 instead of 1.
    /// </summary>
    public GameObject perfectObject;
    public AudioClip itemEncaixado, itemDesencaixado, chaveDesbloqueada;

    /// <summary>
    /// Snap target for placed items; when left empty, Init points it at this object's own
    /// transform.
    /// </summary>
    [SerializeField]
    private Transform posObj;
    /// <summary>
    /// Sorting order given to a placed item's SpriteRenderer; zero leaves the item's order
    /// unchanged, and likewise an empty spriteLayerName leaves its layer unchanged.
    /// </summary>
    [SerializeField]
    private int spriteOrder;
    [SerializeField]
    private string spriteLayerName;
    [Space(10)][SerializeField]
    private bool applyFire, applyWater, blockAgain, blockAcelerometer;

    /// <summary>
    /// Stays true while the current item has not passed CheckObj. OnTriggerEnter2D then fixes the
    /// item for good or rejects it, while OnTriggerExit2D releases an item only once this is false.
    /// </summary>
    protected bool oneTime = true;
    [Space(10)][SerializeField]
    protected bool needFire, needWater, needCut, needPassive, acceptPlayerPeso, hidePerfectObject, rotateAcelObj;
    /// <summary>
    /// When false, CheckUnlock turns off this slot's own collider after it runs, so the slot cannot
    /// fire again.
    /// </summary>
    [SerializeField]
    private bool repeat;
    /// <summary>
    /// When set, Init clears every filter, the condition flags and the npc link, and disables this
    /// component. The enter handler then skips its matching logic, and the exit handler only
    /// recloses blockPassage.
    /// </summary>
    [Space(10)][SerializeField]
    private bool playerOnly, needClarice;

    [Space(10)]
    public bool forNPC;
    [SerializeField]
    private bool keepCollision;
    [SerializeField]
    private bool directPlayer;
    public GameObject npc;
    public Transform npcDirection;
    public NightTween.EaseType ease;

    public bool hasPlacedObject { get { return placedObject != null; } }
    [SerializeField]
    protected GameObject placedObject;
    /// <summary>
    /// Accepts the assigned object only when its name equals placedObjectName, so the name must be
    /// set first; any other object is ignored without notice. Load works only from placedObject, so
    /// a restored key must be assigned here before Start runs.
    /// </summary>
    public GameObject SetObject { set { if (placedObjectName == value.name) { placedObject = value.gameObject; } } }
    public string placedObjectName;

    /// <summary>
    /// First child of this object. It is active while the slot blocks the way and is deactivated to
    /// open it.
    /// </summary>
    private GameObject blockPassage;
    private GameObject targetPlayer;

    public bool hasNightTween { get { return nightTween != null; } }
    /// <summary>
    /// Last tween created for a placed item; the NPC branch of UnlockItens waits until this reads
    /// null.
    /// </summary>
    protected GameObject nightTween;
    [Space(10)]
    public List<GameObject> unlock = new List<GameObject>();

    private EventClick eventClick;
    public Animator anim;
    /// <summary>
    /// Per-attribute results of the last CheckObj evaluation. They persist between calls and start
    /// false.
    /// </summary>
    protected bool _type, _peso, _cor, _formato;

    /// <summary>
    /// Set when this slot or the placed item uses InputAccelerometer. It skips the snap tween and
    /// the per-frame pinning in OnTriggerStay2D.
    /// </summary>
    private bool acelerometro;
    public TextMesh nameObjText;
    /// <summary>
    /// Set when a snap tween finishes while this object is inactive, so that OnEnable can run the
    /// deferred UnlockItens.
    /// </summary>
    private bool activeWhenEnable;

    protected CadeadoClickerTime cadeadoClicker;
    protected FocusPoint focusPoint;
    public Tips tips;
    protected DoubleCadeadoTrigger doubleCadeado;
    protected PassagemTrigger passagemTrigger;
    protected BoxCollider2D boxCollider2D;

    /// <summary>
    /// Saved placement state: 0 empty, 1 key placed, 2 perfectObject placed, 3 opened by npc. Start
    /// compares it with zero to choose between the fresh setup and the restored one.
    /// </summary>
    public int statusResolvido;

    /// <summary>
    /// Init is public; this flag lets Start skip Init when it has already run.
    /// </summary>
    bool init;

	// Use this for initialization
	public void Init () {
        cadeadoClicker = GetComponent<CadeadoClickerTime>();
        if (!tips)
        {
            tips = GetComponent<Tips>();
        }
        // The Animator is looked up on this object first and then among its children. An Animator
        // assigned in the Inspector is kept.
        if (anim == null) anim = GetComponent<Animator>();
        boxCollider2D = GetComponent<BoxCollider2D>();

        if (anim == null) anim = GetComponentInChildren<Animator>();
        focusPoint = GetComponent<FocusPoint>();

        // Without a posObj, this object's own transform becomes the snap point and is pushed to z
        // -0.5, both locally and in world space. The world assignment runs last, so its z is the
        // one that holds.
        if (posObj == null)
        {
            Vector3 v3 = transform.localPosition;
            Vector3 v = transform.position;
            v3.z = -0.5f;
            v.z = -0.5f;
            posObj = transform;
            posObj.localPosition = v3;
            posObj.position = v;
        }

        // This throws if the object has no children.
        blockPassage = transform.GetChild(0).gameObject;

        targetPlayer = GameObject.FindWithTag("playerTarget");

        // A child TextMesh, if present, shows this object's name as a label.
        if (GetComponentInChildren<TextMesh>())
        {
            nameObjText = GetComponentInChildren<TextMesh>();
            nameObjText.text = this.name;
        }

        // A slot that carries InputAccelerometer itself starts with acelerometro set, so placed
        // keys are not tweened into place.
        if (GetComponent<InputAccelerometer>())
        {
            acelerometro = true;
        }
        // Player-only slots drop all key matching and disable the component. Unity still sends
        // trigger messages to disabled MonoBehaviours, so the handlers test playerOnly themselves.
        if (playerOnly)
        {
            forNPC = needCut = needFire = needWater = applyFire = applyWater = needClarice = false;
            npc = null;
            typeAccepted.Clear();
            pesoAccepted.Clear();
            corAccepted.Clear();
            formatoAccepted.Clear();
            enabled = false;
        }

        // Caches the DoubleCadeadoTrigger and PassagemTrigger found among the targets; if several
        // targets carry one, the last of them wins.
        for (int i = 0; i < unlock.Count; i++)
        {
            if (unlock[i] != null)
            {
                if (unlock[i].GetComponent<DoubleCadeadoTrigger>())
                {
                    doubleCadeado = unlock[i].GetComponent<DoubleCadeadoTrigger>();
                }
                else if (unlock[i].GetComponent<PassagemTrigger>())
                {
                    passagemTrigger = unlock[i].GetComponent<PassagemTrigger>();
                    Debug.Log(passagemTrigger.name + " passagem trigger");
                }
            }
        }

        // GameMaster.Instance must already exist at this point.
        eventClick = GameMaster.Instance.evntClick;
        init = true;
    }

    void Start()
    {
        if (!init)
        {
            Init();
        }
        // Fresh state: each target is put into its locked form until CheckUnlock releases it. Keys
        // become disabled triggers with their accelerometer input stopped, and chained locks lose
        // their collider.
        if (statusResolvido == 0)
        {
            for (int i = 0; i < unlock.Count; i++)
            {
                if (unlock[i] != null)
                {
                    if (unlock[i].GetComponent<ChaveClass>())
                    {
                        unlock[i].GetComponent<BoxCollider2D>().isTrigger = true;
                        unlock[i].GetComponent<ChaveClass>().enabled = false;
                        if (unlock[i].GetComponent<InputAccelerometer>())
                        {
                            unlock[i].GetComponent<InputAccelerometer>().OnDisable();
                            unlock[i].GetComponent<InputAccelerometer>().enabled = false;
                        }
                    }
                    else if (unlock[i].GetComponent<CadeadoClass>())
                    {
                        unlock[i].GetComponent<BoxCollider2D>().enabled = false;
                    }
                    else if (unlock[i].GetComponent<DoubleCadeadoTrigger>())
                    {
                        doubleCadeado = unlock[i].GetComponent<DoubleCadeadoTrigger>();
                    }
                    else if (unlock[i].GetComponent<PassagemTrigger>())
                    {
                        passagemTrigger = unlock[i].GetComponent<PassagemTrigger>();
                        Debug.Log(passagemTrigger.name);
                    }
                }
            }
            // Clears any serialized placedObject so that a fresh slot starts empty.
            placedObject = null;
        }
        else
        {
            // Restored state: Load replays the placement. The targets are then released unless
            // there is a PassagemTrigger whose AppPrefs value under its name is not 1.
            Load();
            if (!passagemTrigger ||
                (passagemTrigger && AppPrefs.GetInt(passagemTrigger.name) == 1))
            {
                CheckUnlock();
            }
        }

    }

    void OnEnable()
    {
        // A player who stood in as weight is cleared and the animation is reversed whenever the
        // slot is re-enabled.
        if (placedObject != null && placedObject.tag == "Player")
        {
            if (anim)
            {
                anim.SetTrigger("desativa");
            }
            placedObject = null;
        }
        // Picks up an unlock that a tween deferred while this object was inactive.
        if (activeWhenEnable)
        {
            StartCoroutine(UnlockItens());
        }
    }

    //@feature Checar se o objeto a ser encaixado esta em condicoes especiais
    private bool NeedCondition(ChaveClass infItem)
    {
        // Checks run in a fixed order and the first one satisfied wins. A water requirement
        // consumes the item's water, setting fullWater to false and refreshing its effect, so a
        // second call on the same item fails the water test.
        if (needWater && infItem.fullWater == needWater)
        {
            infItem.fullWater = false;
            infItem.ActiveObjEffect();
            return true;
        }
        // Fire alone is enough unless needPassive is also set, in which case the attribute filters
        // decide. For example, with needFire and needPassive set, a burning item goes on to
        // CheckObj.
        if (needFire && infItem.fire == needFire)
        {
            if (!needPassive) return true;
            else
            {
                return CheckObj(infItem);
            }
        }
        if (needCut && infItem.cut == needCut) return true;
        // A passive item must also match the fire requirement exactly: with needFire false, a
        // burning passive item fails here.
        if (needPassive && infItem.isPassive == needPassive && infItem.fire == needFire)
        {
            return CheckObj(infItem);
        }
        return false;
    }

    private bool CheckObj(ChaveClass infItem)
    {
        // By operator precedence this reads as "no fire, water or cut requirement" or needPassive.
        // When it is false, the four flags keep their previous values.
        if (!needFire && !needWater && !needCut || needPassive)
        {
            // For example, typeAccepted {X} with the other three lists empty accepts any item
            // whose typeObject is X.
            if (typeAccepted.Count > 0)
            {
                _type = typeAccepted.Contains(infItem.typeObject);
            }
            else
            {
                _type = true;
            }

            if (pesoAccepted.Count > 0)
            {
                _peso = pesoAccepted.Contains(infItem.pesoObject);
            }
            else
            {
                _peso = true;
            }

            if (corAccepted.Count > 0)
            {
                _cor = corAccepted.Contains(infItem.corObject);
            }
            else
            {
                _cor = true;
            }

            if (formatoAccepted.Count > 0)
            {
                _formato = formatoAccepted.Contains(infItem.formatoObject);
            }
            else
            {
                _formato = true;
            }
        }

        // Success clears oneTime, which makes the item removable and keeps OnTriggerEnter2D from
        // fixing it in place for good.
        if (_type && _peso && _cor && _formato)
        {
            oneTime = false;
            return true;
        }
        return false;
    }

    private void CheckUnlock()
    {
        // A double lock releases nothing until its partner passes Check.
        if (doubleCadeado && !doubleCadeado.Check()) return;
        
        for (int i = 0; i < unlock.Count; i++)
        {
            if (unlock[i] != null)
            {
                Debug.Log(unlock[i]);
                // Each key target is made usable: its component is switched on, its current
                // position is stored in ChavePosition, its collider becomes solid and enabled, and
                // its sprite is shown.
                if (unlock[i].GetComponent<ChaveClass>())
                {
                    if (chaveDesbloqueada != null) GameMaster.Instance.soundController.PlayAudio(chaveDesbloqueada);
                    unlock[i].GetComponent<ChaveClass>().enabled = true;
                    unlock[i].GetComponent<ChavePosition>().posAtual = unlock[i].transform.position;
                    unlock[i].GetComponent<Collider2D>().isTrigger = false;
                    unlock[i].GetComponent<Collider2D>().enabled = true;
                    unlock[i].GetComponent<SpriteRenderer>().enabled = true;
                    // With a perfectObject, this slot's own collider is turned off once a key is
                    // released.
                    if (perfectObject != null)
                    {
                        GetComponent<BoxCollider2D>().enabled = false;
                    }
                    if (unlock[i].GetComponent<InputAccelerometer>())
                    {
                        unlock[i].GetComponent<InputAccelerometer>().IgnoreCollider();
                    }
                    if (directPlayer)
                    {
                        eventClick.ResetToPlayer(unlock[i]);
                        unlock[i].GetComponent<ChaveClass>().seguindoPlayer = true;
                    }
                }
                else
                {
                    PassagemTrigger PTS = unlock[i].GetComponent<PassagemTrigger>();
                    MoveMask MK = unlock[i].GetComponentInChildren<MoveMask>();
                    // With blockAgain, each call toggles a passage between MoveBlock and ResetPos
                    // based on actvated. Otherwise the block moves only once, taking the clicker's
                    // timerMax as its timer when a CadeadoClickerTime exists.
                    if (PTS != null)
                    {
                        if (blockAgain)
                        {
                            if (!PTS.actvated)
                            {
                                PTS.MoveBlock();
                            }
                            else
                            {
                                PTS.ResetPos();
                            }
                        }
                        else if (PTS)
                        {
                            if (cadeadoClicker)
                            {
                                PTS.timer = cadeadoClicker.timerMax;
                            }
                            if (!PTS.actvated)
                            {
                                PTS.MoveBlock();
                            }
                        }
                        else
                        {
                            unlock[i].SetActive(false);
                        }
                    }
                    else if (MK != null)
                    {
                        StartCoroutine(MK.ChangeMaskScale());
                    }
                    else if (unlock[i].GetComponent<CadeadoClass>())
                    {
                        if (unlock[i].GetComponent<BoxCollider2D>().enabled)
                        {
                            unlock[i].GetComponent<BoxCollider2D>().isTrigger = false;
                        }
                        else
                        {
                            unlock[i].GetComponent<BoxCollider2D>().enabled = true;
                        }
                    }
                    else if (unlock[i].GetComponent<BlockAreaTrigger>() && unlock[i].GetComponent<BlockAreaTrigger>().statusBlock == 0)
                    {
                        unlock[i].SetActive(true);
                        unlock[i].GetComponent<BlockAreaTrigger>().FadeABit();
                        unlock[i].GetComponent<BoxCollider2D>().enabled = true;
                    }
                    else if (npc == null)/// no caso de for alguma npc que desbloqueia o cadeado, não desabilitar e sim colocar no
                                         // ponto de destino e que permaneça ativado
                    {
                        // With blockAgain, the target's active state flips on every unlock;
                        // otherwise the target is hidden.
                        if (blockAgain)
                        {
                            unlock[i].SetActive(!unlock[i].activeSelf);
                        }
                        else
                        {
                            unlock[i].SetActive(false);
                        }
                    }
                }
            }
        }
        // The npc walks to npcDirection only if it has not moved yet. For npcController that means
        // posLocal is still zero, and for cavaleiroNPC that endPos is not 1.
        if (npc != null && npcDirection != null)
        {
            Debug.Log(this.name);
            npc.SetActive(true);
            if (npc.GetComponent<npcController>() &&
                npc.GetComponent<npcController>().posLocal == Vector3.zero)
            {
                StartCoroutine(npc.GetComponent<npcController>().ActiveNPC(npcDirection));
            }
            else if (npc.GetComponent<cavaleiroNPC>() &&
                npc.GetComponent<cavaleiroNPC>().endPos != 1)
            {
                StartCoroutine(npc.GetComponent<cavaleiroNPC>().ActiveNPC(npcDirection));
            }
        }
        if (!repeat) boxCollider2D.enabled = false;
    }

    public IEnumerator UnlockItens()
    {
        // Cleared first, so a run deferred through OnEnable happens only once.
        activeWhenEnable = false;
        WaitForSeconds waitSecond = new WaitForSeconds(0.5f);
        if (!forNPC)
        {
            // The camera focus plays only while returnOnce is false. With an Animator, the
            // half-second wait lets the lock animation show first. The double-lock check comes
            // before the focus, so the camera does not move for a lock that will not open.
            if (focusPoint && !focusPoint.returnOnce)
            {
                if (anim) yield return waitSecond;
                if (doubleCadeado && !doubleCadeado.Check()) yield break;
                if (focusPoint && focusPoint.enabled)
                {
                    focusPoint.StartFocus();
                }
            }
            CheckUnlock();
        }
        else
        {
            // NPC mode waits until nightTween reads null; when no tween was ever made, the wait
            // ends at once.
            yield return new WaitUntil(() => nightTween == null);
            // npc must be set here. The component it carries decides how it is released.
            if (npc.GetComponent<Pathfinding.AIDestinationSetter>())
            {
                StartCoroutine(npc.GetComponent<npcController>().ActiveNPC(npcDirection));
            }
            else if (npc.GetComponent<ChaveLivro>())
            {
                npc.SetActive(true);
                npc.GetComponent<ChaveLivro>().enabled = true;
                npc = null;
            }
            else if (npc.GetComponent<cavaleiroNPC>())
            {
                StartCoroutine(npc.GetComponent<cavaleiroNPC>().ActiveNPC(npcDirection));
            }
            // Cleared so that a later run takes the normal unlock branch.
            forNPC = false;
        }
        yield return null;
    }

    protected void OnTriggerEnter2D(Collider2D other)
    {
        if (!playerOnly)
        {
            // Keys are handled only while the slot is empty.
            if (other.GetComponent<ChaveClass>() && placedObject == null)
            {
                ChaveClass infItem = other.GetComponent<ChaveClass>();

                // perfectObject accepts only that object. Otherwise NeedCondition is tried first,
                // and CheckObj runs only if it fails, so oneTime is cleared only on the CheckObj
                // path.
                if ((perfectObject != null && other.gameObject == perfectObject) ||
                    (perfectObject == null && (NeedCondition(infItem) || CheckObj(other.GetComponent<ChaveClass>()))))
                {
                    // Without a CadeadoClickerTime, the animation and sound start at once, and the
                    // tween's finish callback triggers them again.
                    if (anim && !cadeadoClicker)
                    {
                        anim.SetTrigger("ativa");
                        if (itemEncaixado) GameMaster.Instance.soundController.PlayAudio(itemEncaixado);
                    }

                    if (!forNPC && !GetComponent<InputAccelerometer>() && !keepCollision)
                    {
                        blockPassage.SetActive(false);
                        // With an npc linked, a child GraphUpdateScene gets setTag 4.
                        if (GetComponentInChildren<Pathfinding.GraphUpdateScene>() && npc != null) GetComponentInChildren<Pathfinding.GraphUpdateScene>().setTag = 4;
                    }
                    placedObject = other.gameObject;
                    placedObjectName = placedObject.name;
                    // Status 1 is written straight away. Later steps may overwrite it with 0
                    // (passive and cannonball slots) or with 2 (perfectObject).
                    Save(1);

                    if (placedObject.GetComponent<InputAccelerometer>())
                    {
                        if (!blockAcelerometer)
                        {
                            acelerometro = true;

                        }
                        else
                        {
                            placedObject.GetComponent<InputAccelerometer>().enabled = false;
                        }
                    }
                    // Ordinary keys are tweened into place over one second.
                    if (!acelerometro && perfectObject == null)
                    {
                        if (spriteOrder != 0)
                        {
                            placedObject.GetComponent<SpriteRenderer>().sortingOrder = spriteOrder;
                        }
                        if (spriteLayerName != string.Empty)
                        {
                            placedObject.GetComponent<SpriteRenderer>().sortingLayerName = spriteLayerName;
                        }

                        NightTweenParams ntp = new NightTweenParams();
                        // A cannonball slot parents the key to posObj and tweens it to that
                        // origin. Otherwise posObj's local position becomes the key's own local
                        // position, so the two coincide only when they share a parent space.
                        if (GetComponent<BolaCanhaoTrigger>())
                        {
                            placedObject.transform.parent = posObj.transform;
                            ntp.Property(NTPropType.transformLocalPosition, Vector3.zero);
                        }
                        else
                        {
                            ntp.Property(NTPropType.transformLocalPosition, posObj.localPosition);
                        }
                        // For blocked accelerometer keys marked with rotationCadeado, the same
                        // tween also turns the key to 90 degrees around z.
                        if (blockAcelerometer && rotateAcelObj &&
                            placedObject.GetComponent<InputAccelerometer>() && placedObject.GetComponent<InputAccelerometer>().rotationCadeado)
                        {
                            ntp.Property(NTPropType.transformEulerAngles, new Vector3(0, 0, 90));
                        }
                        // On finish, an existing CadeadoClickerTime is enabled. Otherwise the
                        // unlock starts now, or is deferred to OnEnable through activeWhenEnable
                        // if this object was deactivated meanwhile, because coroutines cannot
                        // start on an inactive object.
                        ntp.OnFinish(() =>
                        {
                            if (cadeadoClicker)
                            {
                                cadeadoClicker.enabled = true;
                            }
                            else
                            {
                            if (anim)
                            {
                                anim.SetTrigger("ativa");
                                if (itemEncaixado) GameMaster.Instance.soundController.PlayAudio(itemEncaixado);
                            }
                            if (gameObject.activeSelf)
                            {
                                StartCoroutine(UnlockItens());
                            }
                            else
                            {
                                activeWhenEnable = true;
                            }
                        }
                        }).Ease(ease);
                        nightTween = NightTween.Create(placedObject, 1, ntp);
                    }
                    else if (acelerometro && perfectObject == null)
                    {
                        if (cadeadoClicker)
                        {
                            cadeadoClicker.enabled = true;
                        }
                        else
                            StartCoroutine(UnlockItens());
                    }
                    infItem.cadeadoIN = true;
                    // oneTime still being true means acceptance came from perfectObject or from
                    // NeedCondition alone. With no fire, water or cut requirement, the key is
                    // fixed for good: its collider is off, its outline cleared, and it is no
                    // longer touchable.
                    if (oneTime && !needFire && !needWater && !needCut)
                    {
                        placedObject.GetComponent<BoxCollider2D>().enabled = false;
                        infItem.perfectPosition = true;

                        if (infItem.contorno)
                        {
                            infItem.contorno.enabled = false;
                        }
                        else if (infItem.spriteGlow)
                        {
                            infItem.spriteMaterial.SetFloat("_Outline", 0.0f);
                        }
                        infItem.objAtivo = false;
                        if (GameMaster.Instance.touchableGO.Contains(placedObject)) GameMaster.Instance.touchableGO.Remove(placedObject);
                    }
                    else if (oneTime)
                    {
                        enabled = false;
                        if (needFire || needWater || needCut || needPassive)
                        {
                            infItem.cadeadoIN = false;
                            eventClick.ResetToPlayer(placedObject);
                        }
                    }

                    // A fire or water source slot changes the key itself: fire and passive status
                    // come from applyFire, water from applyWater. The key is then no longer marked
                    // as being inside a lock.
                    if (applyFire || applyWater)
                    {
                        infItem.cadeadoIN = false;
                        infItem.fire = applyFire;
                        infItem.isPassive = applyFire;
                        infItem.fullWater = applyWater;
                        infItem.ActiveObjEffect();
                    }

                    // Passive slots hand the key back: its stored local position is zeroed, it
                    // returns to the player, and the status is saved as 0.
                    if (needPassive)
                    {
                      infItem.cadeadoIN = false;
                      placedObject.GetComponent<ChavePosition>().posLocal = Vector3.zero;

                        placedObject.GetComponent<ChavePosition>().SavePos();
                        eventClick.ResetToPlayer(placedObject);
                        Save(0);
                    }

                    if (tips)
                    {
                        tips.enabled = false;
                    }

                    // An accepted perfectObject is either hidden and unlocked at once, or parented
                    // to posObj and tweened to its origin and rotation. Either way, status 2 is
                    // saved.
                    if (perfectObject != null)
                    {
                        if (itemEncaixado) GameMaster.Instance.soundController.PlayAudio(itemEncaixado);

                        if (hidePerfectObject)
                        {
                            perfectObject.SetActive(!hidePerfectObject);
                            if (cadeadoClicker)
                            {
                                cadeadoClicker.enabled = true;
                            }
                            else
                            {
                                StartCoroutine(UnlockItens());
                            }
                        }
                        else
                        {
                            if (spriteOrder != 0)
                            {
                                placedObject.GetComponent<SpriteRenderer>().sortingOrder = spriteOrder;
                            }
                            if (spriteLayerName != string.Empty)
                            {
                                placedObject.GetComponent<SpriteRenderer>().sortingLayerName = spriteLayerName;
                            }
                            placedObject.transform.parent = posObj.transform;

                            NightTweenParams ntp = new NightTweenParams().Property(NTPropType.transformLocalPosition, Vector3.zero)
                                .Property(NTPropType.transformRotation, posObj.rotation).OnFinish(() =>
                                {
                                    if (cadeadoClicker)
                                    {
                                        cadeadoClicker.enabled = true;
                                    }
                                    else
                                    {
                                        StartCoroutine(UnlockItens());
                                    }
                                }).Ease(ease);
                            nightTween = NightTween.Create(placedObject, 1, ntp);
                        }
                        Save(2);
                    }

                    // This needs a parent transform; the correct-placement counter is kept on an
                    // AnalyticsInfos there.
                    if (transform.parent.GetComponent<AnalyticsInfos>())
                    {
                        transform.parent.GetComponent<AnalyticsInfos>().cadeadosCorretos++;
                    }
                }
                else if (!other.GetComponent<ChaveClass>().resetinPos &&
                    !other.GetComponent<ChaveClass>().cadeadoIN)
                {
                    if (transform.GetComponentInParent<AnalyticsInfos>())
                        transform.GetComponentInParent<AnalyticsInfos>().cadeadosIncorretos++;
                    other.GetComponent<ChaveClass>().resetinPos = true;
                    other.GetComponent<ChaveClass>().seguindoPlayer = true;
                    other.GetComponent<ChavePosition>().posLocal = Vector3.zero;
                    other.GetComponent<ChavePosition>().SavePos();
                    eventClick.ResetToPlayer(other.gameObject);
                    infItem.cadeadoIN = false;
                    if (tips) tips.TipsClicked();
                    Debug.Log("Entrou aqui para resetar pos");
                }
            }
            else if (other.gameObject == npc) //Para componente desbloqueador de outras npc;
            {
                // The linked npc opens an empty slot. With a FocusPoint whose returnOnce is set,
                // UnlockItens is not started here.
                if (placedObject == null)
                {
                    if (focusPoint && !focusPoint.returnOnce)
                    {
                        StartCoroutine(UnlockItens());
                    }
                    else if (!focusPoint)
                    {
                        StartCoroutine(UnlockItens());
                    }
                    if (anim)
                    {
                        anim.SetTrigger("ativa");
                        if (itemEncaixado) GameMaster.Instance.soundController.PlayAudio(itemEncaixado);
                    }
                    placedObjectName = other.gameObject.name;
                    // Status 3 stores the npc's name but leaves placedObject empty.
                    Save(3);
                }
            }
            else if (other.tag == "Player")
            {
                // A key already sitting in the slot is told that the player is standing over it.
                if (placedObject != null && placedObject.tag != "Player" && perfectObject == null)
                {
                    if (placedObject.GetComponent<ChaveClass>() != null)
                    {
                        placedObject.GetComponent<ChaveClass>().playerOver = true;
                    }
                }
                else if (needClarice && placedObject == null)
                {
                    // Only the clarice character opens this passage, and character switching is
                    // turned off while she is inside.
                    PlayerController PC = other.GetComponent<PlayerController>();
                    if (PC.clarice)
                    {
                        blockPassage.SetActive(false);

                        GameMaster.Instance.changeCharacter.enabled = false;
                        if (GetComponent<ClariceJumpTrigger>())
                        {
                            Vector3 dir = (other.gameObject.transform.position - transform.position).normalized;
                            GetComponent<ClariceJumpTrigger>().DetermineDirection(dir, other.gameObject);
                        }
                    }
                }
                else if (needPassive && other.GetComponent<PlayerController>().passiveGO != null)
                {
                    // The player's passive item is tested like a key; a match opens the passage
                    // without the item being placed.
                    if (NeedCondition(other.GetComponent<PlayerController>().passiveGO.GetComponent<ChaveClass>()))
                    {
                        if (anim)
                        {
                            anim.SetTrigger("ativa");
                            if (itemEncaixado) GameMaster.Instance.soundController.PlayAudio(itemEncaixado);
                        }
                        StartCoroutine(UnlockItens());
                        blockPassage.SetActive(false);
                    }
                }
                else if (pesoAccepted.Count > 0 && acceptPlayerPeso)
                {
                    // The player counts as weight when Peso1 or Peso2 is listed. The unlock runs
                    // only while the slot is empty, but placedObject becomes the player on every
                    // entry.
                    if (pesoAccepted.Contains(InfosItem.Peso.Peso2) || pesoAccepted.Contains(InfosItem.Peso.Peso1))
                    {
                        if (placedObject == null)
                        {
                            StartCoroutine(UnlockItens());
                            if (anim)
                            {
                                anim.SetTrigger("ativa");
                                if (itemEncaixado) GameMaster.Instance.soundController.PlayAudio(itemEncaixado);
                            }
                        }
                        placedObject = other.gameObject;
                    }
                }
            }
            else if (!perfectObject && other.GetComponentInParent<Pathfinding.AIDestinationSetter>() && other.GetComponentInParent<npcController>())
            {
                // A pathfinding npc occupies a slot that has no perfectObject and waits until its
                // path is complete.
                placedObject = other.gameObject;
                StartCoroutine(other.GetComponentInParent<npcController>().WaitPathComplete());
            }
            // The whole A* graph is rescanned after every entry that reaches this point.
            AstarPath.active.Scan();
        }
        // This runs even for playerOnly slots and after the branches above, so a cannonball slot
        // always stores status 0 on entry and zeroes the entering key's saved local position.
        if (GetComponent<BolaCanhaoTrigger>())
        {
            Save(0);
            if (other.GetComponent<ChavePosition>())
            {
                other.GetComponent<ChavePosition>().posLocal = Vector3.zero;
                other.GetComponent<ChavePosition>().SavePos();
            }
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {
        // Skipped while the component is disabled, which covers playerOnly slots and
        // condition-only slots after acceptance.
        if (enabled)
        {
            // Pins the placed key every frame, to posObj's local position or, in a cannonball
            // slot, to its parent's origin, always with z -0.5.
            if (other.GetComponent<ChaveClass>() && placedObject == other.gameObject && !acelerometro)
            {
                if (placedObject.transform.localPosition != posObj.localPosition)
                {
                    if (GetComponent<BolaCanhaoTrigger>())
                    {
                        Vector3 v = Vector3.zero;
                        v.z = -0.5f;
                        placedObject.transform.localPosition = v;
                    }
                    else
                    {
                        Vector3 v = posObj.localPosition;
                        v.z = -0.5f;
                        placedObject.transform.localPosition = v;
                    }
                }
            }
            else if (needPassive &&
                other.GetComponent<PlayerController>() && other.GetComponent<PlayerController>().passiveGO != null &&
                NeedCondition(other.GetComponent<PlayerController>().passiveGO.GetComponent<ChaveClass>()))
            {
                if (anim)
                {
                    anim.SetTrigger("ativa");
                    if (itemEncaixado) GameMaster.Instance.soundController.PlayAudio(itemEncaixado);
                }
                // Making the collider solid ends further trigger calls, so this branch fires once.
                GetComponent<BoxCollider2D>().isTrigger = false;
                StartCoroutine(UnlockItens());
                blockPassage.SetActive(false);
            }

        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (!playerOnly)
        {
            // Only removable items release the slot, that is, items with oneTime false, which is
            // set by CheckObj or by Load for status 1.
            if (other.gameObject == placedObject && !oneTime)
            {
                if (anim)
                {
                    anim.ResetTrigger("ativa");
                    anim.SetTrigger("desativa");
                    if (itemDesencaixado) GameMaster.Instance.soundController.PlayAudio(itemDesencaixado);
                }

                // Slots that do not accept Caminho clear acelerometro when the item leaves.
                // Caminho slots turn the item's accelerometer input back on.
                if (!typeAccepted.Contains(InfosItem.TypeObj.Caminho))
                {
                    if (placedObject.GetComponent<InputAccelerometer>())
                    {
                        acelerometro = false;
                    }
                }
                else if (placedObject.GetComponent<InputAccelerometer>())
                {
                    placedObject.GetComponent<InputAccelerometer>().enabled = true;
                }

                if (GetComponent<BolaCanhaoTrigger>())
                {
                    // A cannonball is moved out from under posObj to posObj's own parent.
                    placedObject.transform.parent = posObj.transform.parent;
                }
                // Slot reset: status 0 is stored with an empty key name, the passage is closed,
                // and oneTime is restored.
                placedObject = null;
                placedObjectName = string.Empty;
                Save(0);

                blockPassage.SetActive(true);
                oneTime = true;

                // The player's touch target is refreshed at its current position.
                GameMaster.Instance.targetPlayer.GetComponent<Pathfinding.TargetMover_Touch>().UpdatePosition(GameMaster.Instance.targetPlayer.transform.position);
                other.GetComponent<ChaveClass>().cadeadoIN = false;

                // blockAgain slots run the unlock again, which toggles their passage targets back.
                if (blockAgain)
                {
                    StartCoroutine(UnlockItens());
                }
                if (!acelerometro)
                {
                    // Only the area covered by blockPassage's collider is updated here.
                    AstarPath.active.UpdateGraphs(blockPassage.GetComponent<Collider2D>().bounds);
                }
            }
            else if (other.tag == "Player")
            {

                if (placedObject != null && placedObject.tag != "Player" && perfectObject == null)
                {
                    if (placedObject.GetComponent<ChaveClass>())
                    {
                        placedObject.GetComponent<ChaveClass>().playerOver = false;
                    }
                }
                else if (needClarice)
                {
                    PlayerController PC = other.GetComponent<PlayerController>();
                    if (PC.clarice)
                    {
                        // PC.clarice is true here, so the passage closes and character switching
                        // is allowed again.
                        blockPassage.SetActive(PC.clarice);
                        if (GetComponent<ClariceJumpTrigger>())
                        {
                            GetComponent<ClariceJumpTrigger>().EndJump();
                        }
                        GameMaster.Instance.changeCharacter.enabled = PC.clarice;
                    }
                }
                else if (pesoAccepted.Count > 0 && acceptPlayerPeso)
                {
                    if (pesoAccepted.Contains(InfosItem.Peso.Peso2) || pesoAccepted.Contains(InfosItem.Peso.Peso1))
                    {
                        if (anim)
                        {
                            anim.ResetTrigger("ativa");
                            anim.SetTrigger("desativa");
                            if (itemDesencaixado) GameMaster.Instance.soundController.PlayAudio(itemDesencaixado);
                        }
                        // Leaving as weight runs UnlockItens again and clears the slot, saving
                        // status 0.
                        StartCoroutine(UnlockItens());
                        placedObject = null;
                        placedObjectName = string.Empty;
                        Save(0);
                    }
                }
            }
        }
        else
        {
            // playerOnly slots reclose the passage on any exit.
            blockPassage.SetActive(true);
        }
        AstarPath.active.Scan();
    }

    private void Save(int saveStatus)
    {
        //Salva a Key que foi desbloqueada, o Status de Desbloqueado, e a base game.
        statusResolvido = saveStatus;
        // Keys are built from this object's name, so two slots that share a name overwrite each
        // other's progress.
        AppPrefs.SetInt(name + "_statusCadeado_", statusResolvido);
        AppPrefs.SetString(name + "_chaveUsado_", placedObjectName);
        AppPrefs.SetString(name, this.name);
    }

    private void Load()
    {
        // Works only from the in-memory placedObject and statusResolvido; of AppPrefs it reads
        // only the PassagemTrigger value.
        if (placedObject != null)
        {
            if (tips != null)
            {
                tips.enabled = false;
            }
            if (statusResolvido == 1)
            {
                // Status 1: the key returns to this slot's local position unless the slot needs
                // water without applying fire. The key becomes removable and the focus camera is
                // turned off.
                if (!needWater || applyFire)
                {
                    placedObject.transform.localPosition = transform.localPosition;
                }
                oneTime = false;
                if (placedObject.GetComponent<InputAccelerometer>())
                {
                    if (!blockAcelerometer)
                    {
                        acelerometro = true;
                    }
                    else
                    {
                        placedObject.GetComponent<InputAccelerometer>().enabled = false;
                    }
                }
                if (anim)
                {
                    anim.SetTrigger("ativa");
                }
                if (focusPoint != null) focusPoint.enabled = false;
            }
            else if (statusResolvido == 2)
            {
                // Status 2 repeats the perfectObject placement without a tween and fixes the key
                // in place. The animation and focus wait on the PassagemTrigger value.
                placedObject.transform.parent = posObj.transform;
                if (spriteOrder != 0)
                {
                    placedObject.GetComponent<SpriteRenderer>().sortingOrder = spriteOrder;
                }
                if (spriteLayerName != string.Empty)
                {
                    placedObject.GetComponent<SpriteRenderer>().sortingLayerName = spriteLayerName;
                }
                placedObject.transform.localPosition = Vector3.zero;
                placedObject.transform.rotation = posObj.rotation;
                if (hidePerfectObject) placedObject.SetActive(!hidePerfectObject);
                placedObject.GetComponent<BoxCollider2D>().enabled = false;

                if (placedObject.GetComponent<ChaveClass>().contorno)
                {
                    placedObject.GetComponent<ChaveClass>().contorno.enabled = false;
                }
                else if (placedObject.GetComponent<ChaveClass>().spriteGlow)
                {
                    placedObject.GetComponent<ChaveClass>().spriteMaterial.SetFloat("_Outline", 0.0f);
                }
                placedObject.GetComponent<ChaveClass>().objAtivo = false;
                placedObject.GetComponent<ChaveClass>().perfectPosition = true;
                if (anim)
                {
                    if (!passagemTrigger || (passagemTrigger && AppPrefs.GetInt(passagemTrigger.name) == 1))
                    {
                        anim.SetTrigger("ativa");
                        if (focusPoint != null) focusPoint.enabled = false;
                    }
                }
            }
            else if (statusResolvido == 3)
            {
                // Status 3 replays the lock animation and switches an npcController to its other
                // animation.
                if (anim)
                {
                    anim.SetTrigger("ativa");
                }
                if (npc != null && npc.GetComponent<npcController>())
                {
                    npc.GetComponent<npcController>().anim.SetTrigger("otherAnim");
                }
            }
            
            // For forNPC slots, a book key npc is activated directly and the npc link is dropped;
            // npc must be set for this test.
            if (forNPC && npc.GetComponent<ChaveLivro>())
            {
                npc.SetActive(true);
                npc.GetComponent<ChaveLivro>().enabled = true;
                npc = null;
            }
            
            //componentes cadeado double 
            
            if (passagemTrigger && AppPrefs.GetInt(passagemTrigger.name) != 1)
                passagemTrigger.enabled = true;
            // The clicker and the passage stay enabled until the PassagemTrigger value stored
            // under its name reads 1.
            if (cadeadoClicker && (!passagemTrigger || AppPrefs.GetInt(passagemTrigger.name) != 1)) cadeadoClicker.enabled = true;
            // The passage reopens under the same conditions as in OnTriggerEnter2D.
            if (!forNPC && !GetComponent<InputAccelerometer>() && !keepCollision) blockPassage.SetActive(false);
        }
    }
}
