/*
 * Drives the in-game menu UI. It opens and closes the menu panels while pausing play and locking
 * the hub buttons, and it animates the backpack's list of world books in and out. It also puts the
 * age gate in front of the more-games link and the in-app purchase, and swaps which character
 * button is highlighted. Panels are found by child index under painelMenu, so a PainelStatus value
 * cast to int picks its panel. ActvePainel and DesactvPainel both read and write painelStatus and
 * menuAtivado, and they must be paired for player movement and the hub buttons to come back.
 * Age-gate callbacks and purchase results close panels by calling DesactvPainel again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

public class UIController : MonoBehaviour {

    [SerializeField] private GameObject painelMenu;
    [SerializeField] private GameObject btMochila;
    
    /// <summary>
    /// The panel currently shown. Start sets it to the Splashscreen panel, the open coroutine sets
    /// it to the panel it opened, and it becomes null when DesactvPainel closes everything.
    /// </summary>
    private GameObject menuAtivado;
    private GameMaster gm;
    private Events events;

    /// <summary>
    /// Books the backpack animates: every child of pnWorldLivros in order, then btHub appended last
    /// by Start. Indexes here are matched one to one against gm.livrosAtivos.
    /// </summary>
    [SerializeField] private List<GameObject> listLivros = new List<GameObject>();
    /// <summary>
    /// Tween objects from the last open or close of the book list. They are destroyed and the list
    /// cleared before each new run, so an earlier run does not keep scaling the same books.
    /// </summary>
    [SerializeField] private List<GameObject> nightTweenList;
    /// <summary>
    /// Number of closing tweens that have finished; it is compared with nightTweenList.Count to
    /// tell when the last one ends.
    /// </summary>
    [SerializeField] private int count;

    public static UIController instance;
    public NightTween.EaseType ease;

    public PainelStatus painelStatus = PainelStatus.Splashscreen;

    public GameObject pnWorldLivros;
    public GameObject livroNovo;
    public GameObject btHub;
    public SplashScreenScript splashScreen;
    public ChavesCountUI chavesCountUI;
    public GameObject pnAgeRestriction;
    public GameObject pnCompraRestaurada;

    public List<GameObject> disableAndroid;
    public List < GameObject > pnCompras;
	//audio
	public AudioSource sfxSourceUI;
    public List<AudioClip> sfxAudios;

    /// <summary>
    /// Static count of how many times the book list has been opened, shared by every UIController.
    /// </summary>
    public static int qntClick = 0;

    public Text txtBtCompra;

    /// <summary>
    /// True while a book-list animation is running. AtivaListaLivros ignores calls until a tween
    /// callback sets it back to false.
    /// </summary>
    private bool actv = false;
    /// <summary>
    /// Children of painelMenu in sibling order; index i must be the panel for (PainelStatus)i.
    /// </summary>
    private List<GameObject> pnMenuObj = new List<GameObject>();

    [SerializeField] private List<Sprite> imageBackpack;

    [SerializeField] private List<GameObject> worldObjHub = new List<GameObject>();

    private GameObject uiTimoTween;
    private GameObject uiClariceTween;

    private void Start() {
        instance = this;
        gm = GameMaster.Instance;
        events = gm.events;

        //preenche a lista de livros
        for(int i = 0; i < pnWorldLivros.transform.childCount; i++) {
            listLivros.Add(pnWorldLivros.transform.GetChild(i).gameObject);
        }
        // btHub goes last, so it is the first to open in the downward open loop and the last to
        // close in the upward close loop.
        listLivros.Add(btHub);

        //preenche lista de objetos do Painel Menu
        for(int i = 0; i < painelMenu.transform.childCount; i++) {
            pnMenuObj.Add(painelMenu.transform.GetChild(i).gameObject);
        }

        //desativa pn mais games e loja caso for android
        for (int i = 0; i < disableAndroid.Count; i++) {
            // Each listed object is hidden at start.
            disableAndroid[i].SetActive(false);
        }

        // The status is cast to an index, so with the default Splashscreen the panel at that enum
        // position becomes the active one.
        menuAtivado = pnMenuObj[(int)painelStatus];
    }

    public void ActvePainel(int i) {
        // The status is recorded right away, before the panel appears a frame later, so callbacks
        // that check painelStatus see it at once.
        painelStatus = (PainelStatus)i;
        StartCoroutine(AtivaPainelCoroutine(i));
    }

    private IEnumerator AtivaPainelCoroutine(int i) {
        // Player movement and the hub world buttons are switched off before the frame wait, so
        // nothing behind the menu reacts while the panel is opening.
        events.CanMovePlayer(false);

        for (int j = 0; j < worldObjHub.Count; j++) {
            worldObjHub[j].GetComponent<Button>().enabled = false;
        }

        yield return new WaitForEndOfFrame();

        // Sound 4 is the open-panel effect. The game is paused before the panel is shown.
        PlayEffect(4);
        gm.pause();
        pnMenuObj[i].gameObject.SetActive(true);
        menuAtivado = pnMenuObj[i].gameObject;
    }

    /// <summary>
    /// Shows only the purchase panel at index i and hides the rest; an i outside the list hides all
    /// of them.
    /// </summary>
    public void ActivePnCompra(int i) {
        for (int j = 0; j < pnCompras.Count; j++) {
            if (j != i) {
                pnCompras[j].SetActive(false);
            }
            else {
                pnCompras[j].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Closing a top-level panel restores the game: hub buttons on, every menu panel hidden,
    /// movement allowed, status None. Any other status is treated as a sub-panel opened over Pause
    /// or Compra: only that panel is closed, and the status returns to whichever of panel 0 or
    /// panel 1 is still active.
    /// </summary>
    public void DesactvPainel() {
        if(painelStatus == PainelStatus.NewGame || painelStatus == PainelStatus.Pause || painelStatus == PainelStatus.Splashscreen || painelStatus == PainelStatus.Compra) {
            for (int i = 0; i < worldObjHub.Count; i++) {
                worldObjHub[i].GetComponent<Button>().enabled = true;
            }

            for (int i = 0; i < pnMenuObj.Count; i++) {
                pnMenuObj[i].SetActive(false);
            }
            events.CanMovePlayer(true);
            menuAtivado.SetActive(false);
            menuAtivado = null;
            painelStatus = PainelStatus.None;
        } else {
            menuAtivado.SetActive(false);
            // If neither panel 0 nor panel 1 is active, menuAtivado keeps pointing at the panel
            // just hidden and painelStatus is left unchanged.
            if (pnMenuObj[0].activeSelf == true) {
                painelStatus = PainelStatus.Pause;
                menuAtivado = pnMenuObj[0].gameObject;
            } else if(pnMenuObj[1].activeSelf == true) {
                painelStatus = PainelStatus.Compra;
                menuAtivado = pnMenuObj[1].gameObject;
            }
        }
    }

    /// <summary>
    /// Toggles the backpack book list. Opening activates pnWorldLivros and scales each shrunken
    /// book up to full size. Closing scales each visible book to zero and hides the panel when the
    /// last tween ends. Each book's delay grows by 0.05 s, so closing four visible books from index
    /// 0 gives delays of 0, 0.05, 0.1 and 0.15 s.
    /// </summary>
    public void AtivaListaLivros() {
        if (actv == false) {
            actv = true;
            // abrindo starts as the panel's current state and is flipped, so after this block true
            // means the list is being opened.
            bool abrindo = pnWorldLivros.activeSelf;
            count = 0;

            if (abrindo == false) {
                pnWorldLivros.SetActive(true);
                // The key counter is hidden while the books are open and shown again when they
                // close.
                chavesCountUI.CallChaveMenu(false);
                abrindo = true;
            } else {
                abrindo = false;
            }

            //DESTROI OS TWEENS ANTERIORES
            if (nightTweenList != null && nightTweenList.Count > 0) {
                for (int i = 0; i < nightTweenList.Count; i++) {
                    if (nightTweenList[i].gameObject != null) {
                        Destroy(nightTweenList[i].gameObject);
                    }
                }
                nightTweenList.Clear();
            }

            if (abrindo == true) {
                qntClick++;
                float d = 0f;
                for (int i = listLivros.Count - 1; i > -1; i--) {
                    Vector3 scale = listLivros[i].GetComponent<RectTransform>().localScale;
                    // Only books scaled to zero are animated; a book already at full size gets no
                    // tween.
                    if (scale.x <= 0) {
                        if (i != 5) {
                            d += 0.05f;
                        }

                        // A copy of the index for the closure. The tween on index 0, which is
                        // reached last in this downward loop, clears actv when it finishes.
                        int livro = i;
                        NightTweenParams param = new NightTweenParams().Property(NTPropType.rectTransformScale, Vector3.one).Delay(d).OnFinish(() => {
                            if (livro <= 0) {
                                actv = false;
                            }
                        })
                        .Ease(ease);
                        GameObject newBook = NightTween.Create(listLivros[i].gameObject, 0.2f, param);

                        nightTweenList.Add(newBook);
                    }
                }
            } else {
                float d = 0f;
                chavesCountUI.CallChaveMenu(true);
                for (int i = 0; i < listLivros.Count; i++) {
                    if (listLivros[i].GetComponent<RectTransform>().localScale.x != 0) {
                        if (i != 0) {
                            d += 0.05f;
                        }

                        NightTweenParams param = new NightTweenParams().Property(NTPropType.rectTransformScale, Vector3.zero).Delay(d).OnFinish(() => {
                            // Each finished closing tween bumps count. When count equals the
                            // number of tweens created, the list is hidden and clicks are accepted
                            // again.
                            count++;
                            if (count == nightTweenList.Count) {
                                actv = false;
                                pnWorldLivros.SetActive(false);
                            }
                        })
                        .Ease(ease);
                        GameObject newBook = NightTween.Create(listLivros[i].gameObject, 0.2f, param);

                        nightTweenList.Add(newBook);
                    }
                }
            }

            // Index 0 is shown while the list is closed, index 1 while it is open.
            btMochila.GetComponent<Image>().sprite = abrindo == false ? imageBackpack[0] : imageBackpack[1];

            if(abrindo == true) {
                PlayEffect(2);
            }
            else {
                PlayEffect(3);
            }

            // Walks gm.livrosAtivos, so listLivros needs at least that many entries. Only books
            // tagged BookUIChangeWorld change. The current world's book is shown at 0.4 alpha with
            // its Button off, an inactive book is hidden, and any other book is fully opaque and
            // clickable.
            for (int i = 0; i < gm.livrosAtivos.Count; i++) {
                Color color = Color.white;
                if(listLivros[i].tag == "BookUIChangeWorld") {
                    if (listLivros[i].GetComponent<UiWorldButton>().worldButton == gm.worldNow) {
                        color.a = 0.4f;
                        listLivros[i].SetActive(true);
                        listLivros[i].transform.GetComponent<Button>().targetGraphic.color = color;
                        listLivros[i].GetComponent<Button>().enabled = false;
                    } else if (gm.livrosAtivos[i] == false ) {
                        listLivros[i].SetActive(false);
                    } else {
                        color.a = 1f;
                        listLivros[i].SetActive(true);
                        listLivros[i].transform.GetComponent<Button>().targetGraphic.color = color;
                        listLivros[i].GetComponent<Button>().enabled = true;
                    }
                }
            }
        }

    }

    public void MoreGamesButton() {
        // Hooks the age-gate result events before opening the AgeRestrict panel; each call adds
        // another pair of listeners.
        AgeGatePopUp.ageGatePositive.AddListener(MoreGamesLoad);
        AgeGatePopUp.ageGateNegative.AddListener(MoreGamesAgeGateFailed);
        ActvePainel((int)PainelStatus.AgeRestrict);
    }

    void MoreGamesLoad() {
        // The gate is closed only if it is still on screen. DesactvPainel takes its sub-panel
        // branch here, and then the status is forced to Pause.
        if (painelStatus == PainelStatus.AgeRestrict) {
            DesactvPainel();
            painelStatus = PainelStatus.Pause;
        }
        NativeAppStore.OpenMoreGames();
    }

    void MoreGamesAgeGateFailed() {
        if (painelStatus == PainelStatus.AgeRestrict) {
            DesactvPainel();
            painelStatus = PainelStatus.Pause;
        }
        Debug.Log("fail");
    }

    public void RestorePurchase() {
        InAppHandler.OnRestoreTransactions(RestoreFeedback);
    }

    public void RestoreFeedback(object[] obj) {
        // obj[0] holds the product id and obj[1] the success flag. Only a successful restore shows
        // pnCompraRestaurada.
        string id = obj[0].ToString();
        bool success = (bool)obj[1];

        if (success) {
            pnCompraRestaurada.SetActive(true);
        }
    }

    public void BuyGame() {
        // Same age-gate flow as MoreGamesButton, but for the timocomplete pack, and it opens menu
        // panel 3.
        AgeGatePopUp.ageGatePositive.AddListener(() => AgeGateResult("timocomplete", true));
        AgeGatePopUp.ageGateNegative.AddListener(() => AgeGateResult("timocomplete", false));
        ActvePainel(3);
    }

    public void AgeGateResult(string packGameId, bool result) {
        // A negative gate result does nothing here; only a positive one starts the purchase, with
        // CallPurchase as the callback.
        if (result) {
            InAppHandler.onPurchase(packGameId, CallPurchase);
        }
    }

    private void CallPurchase(object[] obj) {
        // Result layout: obj[0] is the id and obj[1] the success flag, and on failure obj[3] holds
        // a PurchaseFailureReason. On success the splash screen's buy button is hidden.
        string id = obj[0].ToString();
        bool success = (bool)obj[1];
        if (success) {
            Debug.Log("Purchase Done.");
            splashScreen.btCompra.SetActive(false);
        }
        else {
            PurchaseFailureReason reason = (PurchaseFailureReason)obj[3];
            Debug.Log("Purchase Failed." + reason.ToString());
        }
        // Switching the status to Compra first makes DesactvPainel take its full-close branch, so
        // the hub buttons and movement come back. The game is then resumed whatever the result.
        if (painelStatus == PainelStatus.AgeRestrict) {
            painelStatus = PainelStatus.Compra;
            DesactvPainel();
        }
        gm.resume();
    }

    //DEBUG
    public void DEBUG_RESET_BUY() {
        InAppHandler.SetResetIAP();
    }

    //Deixa um pouco maior o botao selecionado a cada select
    public void CharacterUIPosition(int i) {
        // Index 0 grows btClarice to full size at staticBtMaiorUI and shrinks btTimo to 0.8 at
        // staticBtMenorUI over 1 s; any other index does the opposite. Tweens left from a previous
        // call are destroyed first, so two tweens never fight over the same buttons.
        if (uiTimoTween != null) {
            Destroy(uiTimoTween);
        }

        if (uiClariceTween != null) {
            Destroy(uiClariceTween);
        }

        NightTweenParams biggerUiParams = new NightTweenParams().Ease(NightTween.EaseType.BackEaseIn);
        NightTweenParams smallerUiParams = new NightTweenParams().Ease(NightTween.EaseType.BackEaseIn);

        if (i == 0) {
            // When the grow tween ends, the shrunk button is moved to sibling index 0, so it is
            // drawn first and sits behind the larger one.
            biggerUiParams.
                Property(NTPropType.rectTransformScale, Vector3.one).
                Property(NTPropType.rectTransformAnchoredPosition, GameMaster.staticBtMaiorUI).
                OnFinish(() => { gm.btTimo.transform.SetSiblingIndex(0); });
            smallerUiParams.
                Property(NTPropType.rectTransformScale, new Vector3(.8f, .8f, .8f)).
                Property(NTPropType.rectTransformAnchoredPosition, GameMaster.staticBtMenorUI);
            uiClariceTween = NightTween.Create(gm.btClarice.gameObject, 1f, biggerUiParams);
            uiTimoTween = NightTween.Create(gm.btTimo.gameObject, 1f, smallerUiParams);

        } else {
            biggerUiParams.
                Property(NTPropType.rectTransformScale, Vector3.one).
                Property(NTPropType.rectTransformAnchoredPosition, GameMaster.staticBtMaiorUI).
                OnFinish(() => { gm.btClarice.transform.SetSiblingIndex(0); });
            smallerUiParams.
                Property(NTPropType.rectTransformScale, new Vector3(.8f, .8f, .8f)).
                Property(NTPropType.rectTransformAnchoredPosition, GameMaster.staticBtMenorUI);
            uiTimoTween = NightTween.Create(gm.btTimo.gameObject, 1f, biggerUiParams);
            uiClariceTween = NightTween.Create(gm.btClarice.gameObject, 1f, smallerUiParams);
        }
    }

	//audios
	//index: 
	//0 - next page livro
	//1 - prev page livro
	//2 - abre hub
	//3 - fecha hub
	//4 - abre pn
	//5 - fecha pn
	public void PlayEffect(int i) {
		// PlayOneShot lets several effects overlap on the one AudioSource. i must be a valid index
		// into sfxAudios.
		sfxSourceUI.PlayOneShot(sfxAudios[i]);
	}

}
