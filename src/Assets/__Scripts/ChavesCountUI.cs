/*
 * Tracks how many keys the player holds and shows them as a row of icons on a sliding HUD panel,
 * with a second row of medallion icons once the end-game phase starts. Most state is static so
 * that the static entry points AddChave, UsaChave and EndGameMenu, called from other scripts,
 * reach the one instance found in Start, which must run before them. The held count, the row size
 * and the end-game flag are stored in AppPrefs and restored by Load. Spending keys runs
 * UnlockBook, which animates keys flying to a book, clears icons from the end of the row and
 * finally reports through the CallbackAnimation delegate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChavesCountUI : MonoBehaviour
{
    #region TYPES
    /// <summary>
    /// UsaChave passes false to this at once when the key count can't cover the cost, and
    /// UnlockBook passes true after the whole unlock animation ends.
    /// </summary>
    public delegate void CallbackAnimation(bool parm);
    #endregion TYPES

    #region VARIAVEIS
    NightTween.EaseType ease;
    static WORLD worldNow;
    /// <summary>
    /// Set in Start: child 0 of this panel holds the key icons and child 1 holds the medallion
    /// icons.
    /// </summary>
    static GameObject menuChave;
    static GameObject menuMedalhao;
    [SerializeField]
    bool moveDown;
    static GameMaster gm;
    static ChavesCountUI chavesCount;
    /// <summary>
    /// Static copies of the inspector colors, made in Start, so the static methods and the
    /// coroutine can recolor icons.
    /// </summary>
    static Color staticNotCatched;
    static Color staticCatched;
    GameObject nt;
    /// <summary>
    /// Anchored position read in Start; MoveChaveMenuUp returns the panel here and
    /// MoveChaveMenuDown sends it to the point with y mirrored.
    /// </summary>
    Vector2 iniPos;
    public GameObject chaves;
    public Color notCatched;
    public Color catched;
    [SerializeField]
    float speed;
    /// <summary>
    /// Keys held, or medallions once endGame is set; the icon at index count - 1 is the last one
    /// shown as caught.
    /// </summary>
    static int count = 0;
    /*Recebe a quantidade de chaves necessárias para usar e tbm a posição de chaves a serem vistas*/
    public static int qntUiChave = 0;
    public GameObject pnWorldLivros;
    /// <summary>
    /// Keys still to spend in the UnlockBook loop, counted down by one per flying-key pass.
    /// </summary>
    static int qntChaveUsar;
    public AudioClip livroNovoFX;
    [HideInInspector]
    public bool endGame = false;

    /// <summary>
    /// Set by AddChave so that the next finished down-slide lights the icon at count - 1; the
    /// tween's finish handler then clears it.
    /// </summary>
    static bool add = false;
    #endregion VARIAVEIS

    #region UNITY_METHODS
    // Start is called before the first frame update
    void Start()
    {
        if (gm == null)
        {
            gm = GameMaster.Instance;
        }
        menuChave = transform.GetChild(0).gameObject;
        menuMedalhao = transform.GetChild(1).gameObject;
        staticNotCatched = notCatched;
        staticCatched = catched;
        // The static methods act on this instance, so they depend on Start having run first.
        chavesCount = FindObjectOfType<ChavesCountUI>();
        iniPos = GetComponent<RectTransform>().anchoredPosition;

        // Runs after menuChave and menuMedalhao are assigned, since it recolors their children.
        Load();
    }
    #endregion UNITY_METHODS

    void Load()
    {
        // Normal phase: rebuild the key row from the saved size, then color the first saved-count
        // icons as caught; for example a size of 3 and a count of 2 color children 1 and 0.
        if (!AppPrefs.HasKey("_endGame_"))
        {
            if (AppPrefs.HasKey("_qntUIChv_"))
            {
                AddChaveUI(AppPrefs.GetInt("_qntUIChv_"));
            }

            int cnt = AppPrefs.GetInt("_uiCntChvs_");
            count = cnt;
            while (cnt > 0)
            {
                menuChave.transform.GetChild(cnt - 1).GetComponent<Image>().color = staticCatched;
                cnt--;
            }
        }
        else
        {
            // End-game phase: the saved count lights medallions instead, then the panel switches
            // rows.
            int cnt = AppPrefs.GetInt("_uiCntChvs_");
            count = cnt;
            while (cnt > 0)
            {
                menuMedalhao.transform.GetChild(cnt - 1).GetComponent<Image>().color = staticCatched;
                cnt--;
            }

            PrepareEndGame();
        }                     
    }

    /// <summary>
    /// Replaces every key icon with qnt fresh uncaught ones and saves qnt as the row size; a qnt of
    /// zero or less leaves the row empty.
    /// </summary>
    public void AddChaveUI(int qnt)
    {
        if (transform.GetChild(0).transform.childCount > 0)
        {
            foreach (Transform child in transform.GetChild(0).transform)
            {
                Destroy(child.gameObject);
            }
        }

        for (int i = 1; i <= qnt; i++)
        {
            GameObject chv = Instantiate(chaves, transform.GetChild(0).transform);
            chv.GetComponent<Image>().color = staticNotCatched;
        }
        AppPrefs.SetInt("_qntUIChv_", qnt);
    }

    #region PUBLIC_METHODS
    /// <summary>
    /// Static wrapper so other scripts, such as UnlockWorld when it opens the last book, can switch
    /// to the medallion row.
    /// </summary>
    public static void EndGameMenu()
    {
        chavesCount.PrepareEndGame();
    }

    /// <summary>
    /// Saving the flag makes the next Load take its end-game branch; endGame also makes AddChave
    /// take its uncapped medallion path.
    /// </summary>
    void PrepareEndGame()
    {        
        AppPrefs.SetInt("_endGame_", 1);

        transform.GetChild(0).gameObject.SetActive(false);
        transform.GetChild(1).gameObject.SetActive(true);
        endGame = true;
    }

    /// <summary>
    /// gm.incrementChaves is set only when AddChave actually counted a key.
    /// </summary>
    public void AddChaveTest()
    {
        if(AddChave())
            gm.incrementChaves = 1;
    }

    /// <summary>
    /// Returns true when a key was counted. In the normal phase count stops at qntUiChave, so with
    /// a cap of 3 and count 2 the next pickup makes 3, starts ActiveEstrelaMochila and returns
    /// true, and a further pickup returns false. In the end-game phase there is no cap and the
    /// third medallion sets gm.events.endGame.
    /// </summary>
    public static bool AddChave()
    {
        if (gm != null)
        {
            if (!chavesCount.endGame)
            {
                if (count < qntUiChave)
                {
                    count++;
                    add = true;
                    worldNow = gm.worldNow;

                    // The panel slides down only while the book panel is hidden; its finish
                    // handler lights the new icon because add is now true.
                    if (!gm.uiController.pnWorldLivros.activeSelf)
                    {
                        chavesCount.MoveChaveMenuDown(new object[] { 0, true });
                    }
                    if (count == qntUiChave)
                    {
                        chavesCount.StartCoroutine(ActiveEstrelaMochila());
                    }
                    AppPrefs.SetInt("_uiCntChvs_", count);

                    return true;
                }

            }
            else
            {
                count++;
                add = true;
                worldNow = gm.worldNow;
                if (!gm.uiController.pnWorldLivros.activeSelf)
                {
                    chavesCount.MoveChaveMenuDown(new object[] { 0, true });
                }
                AppPrefs.SetInt("_uiCntChvs_", count);
                if (count == 3)
                {
                    gm.events.endGame = true;
                }

                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Waits two seconds, then shows the new-unlock mark on the hub button and the new-book
    /// indicator and plays effect 0.
    /// </summary>
    public static IEnumerator ActiveEstrelaMochila()
    {
        yield return new WaitForSeconds(2);
        gm.uiController.btHub.GetComponent<UiWorldButton>().newUnlocked.SetActive(true);
        gm.uiController.livroNovo.SetActive(true);
        gm.uiController.PlayEffect(0);
    }

    /// <summary>
    /// Accepts only 0 &lt;= qnt &lt;= count. It blocks player movement, sets the animator flags and
    /// disables canvas raycasts before starting UnlockBook; the end of UnlockBook undoes these
    /// inside its callback branch.
    /// </summary>
    public static void UsaChave(int qnt, CallbackAnimation callback, GameObject livro)
    {
        if (gm != null)
        {
            if (qnt >= 0 && qnt <= count)
            {
                gm.events.CanMovePlayer(false);
                qntChaveUsar = qnt;
                gm.activatedPlayer.GetComponent<PlayerController>().anim.SetBool("cantMove", true);
                gm.activatedPlayer.GetComponent<PlayerController>().anim.SetBool("usaChave", true);
                gm.mainCanvasGraphicRaycast.enabled = false;
                chavesCount.StartCoroutine(UnlockBook(callback, livro));
            }
            else
            {
                if (callback != null)
                {
                    callback(false);
                }
            }
        }
    }

    /// <summary>
    /// Runs in stages: fly keys to the book, fade the book's blueprint sprite, move the book to the
    /// player's hand, show it as a new book, then save and call back.
    /// </summary>
    static IEnumerator UnlockBook(CallbackAnimation c, GameObject livro)
    {   
        /// <summary>
        /// PREPARAÇÂO INICIAL PARA PEGAR A MAO DO TIMO E EFETUAR A ANIMAÇÃO
        /// </summary>  
        GameObject maoTimo = null;

        // Searches grandchildren of the active player for Chave_Anim; break leaves only the inner
        // loop, so a later matching child overwrites an earlier match.
        foreach (Transform field in gm.activatedPlayer.transform)
        {
            foreach (Transform child in field.transform)
            {
                if (child.name == "Chave_Anim")
                {
                    maoTimo = child.gameObject;
                    break;
                }
            }
        }

        gm.events.StartCoroutine(gm.events.Focus(0, livro.GetComponent<UnlockWorld>().livroBP.transform.position));

        /// <summary>
        /// ANIMAÇÂO CONSUN (CHAVE VOADORA INDO EM DIRECÂO AO LIVRO)
        /// </summary>
        while (qntChaveUsar > 0)
        {
            // Each pass spends one key. With count 3 and 2 keys to spend, icons 2 and then 1 are
            // cleared and count ends at 1.
            Debug.Log("toca anim " + qntChaveUsar);
            gm.uiController.chavesCountUI.MoveChaveMenuDown(new object[] { 0, false });
            Vector2 chavePos = maoTimo.transform.position;
            yield return new WaitForSeconds(0.5f);

            // The prefab is loaded from Resources on each pass and moved at 2 units per second
            // until it is within 0.2 of the book.
            GameObject newChave = Instantiate(Resources.Load("Prefebs/Chave_Anim"), chavePos, Quaternion.identity) as GameObject;
            newChave.SetActive(true);
            while (Vector2.Distance(newChave.transform.position, livro.transform.position) > 0.2f)
            {
                newChave.transform.position = Vector2.MoveTowards(newChave.transform.position, livro.transform.position, Time.deltaTime * 2f);
                yield return new WaitForEndOfFrame();
            }

            // The clone is deactivated and sent back to the hand position, not destroyed.
            newChave.SetActive(false);
            newChave.transform.position = chavePos;

            // Index count - 1 is the last caught icon, so icons empty from the end of the row.
            menuChave.transform.GetChild(count - 1).GetComponent<Image>().color = staticNotCatched;
            foreach(Transform child in menuChave.transform.GetChild(count - 1).transform)
            {
                child.gameObject.SetActive(false);
            }            

            worldNow = gm.worldNow;
            if (count > -1)
            {
                count--;
            }
            qntChaveUsar--;
            yield return new WaitForEndOfFrame();            
        }
        // After the loop the panel slides back up and the book plays its unlock trigger.
        gm.uiController.chavesCountUI.MoveChaveMenuUp(new object[] { 0 });
        livro.GetComponent<Animator>().SetTrigger("desbloqueia");
        gm.uiController.PlayEffect(1);
        yield return new WaitForSeconds(1);
        /// <summary>
        /// ANIMAÇÃO DE PINTAR / COLORIR LIVRO E APARECER LIVRO NO MENU
        /// </summary>

        Debug.Log("livro colorido");       
        // The color is copied once and its alpha drops by 0.02 per frame, so a blueprint starting
        // at alpha 1 disappears in about 50 frames.
        Color corSprite = livro.GetComponent<UnlockWorld>().livroBP.color;
        gm.uiController.PlayEffect(0);
        while (livro.GetComponent<UnlockWorld>().livroBP.color.a > 0)
        {
            corSprite.a -= 0.02f;
            livro.GetComponent<UnlockWorld>().livroBP.color = corSprite;
            yield return new WaitForEndOfFrame();
        }//while que faz a transparencia do livro

        yield return new WaitForSeconds(1);

        /// <summary>
        /// LIVRO INDO PARA TRAS DO TIMO
        /// </summary>
        Debug.Log("livro indo para timo");
        // The Animator is turned off so it can't drive the book's position while it moves toward
        // the hand.
        livro.GetComponent<Animator>().enabled = false;
        while (Vector2.Distance(livro.transform.position, maoTimo.transform.position) > 0.2f)
        {
            livro.transform.position = Vector2.MoveTowards(livro.transform.position, maoTimo.transform.position, Time.deltaTime * 2f);
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(1);

        /// <summary>
        /// LIVRO VIRA PARA TRAS ENTRANDO COM LIVROS DO TIMO
        /// </summary>

        livro.GetComponent<SpriteRenderer>().enabled = false;
        gm.uiController.livroNovo.SetActive(true);
        gm.uiController.PlayEffect(0);

        gm.events.StartCoroutine(gm.events.Focus(2, livro.GetComponent<UnlockWorld>().livroBP.transform.position));

        yield return new WaitForSeconds(2);
        // This stops every coroutine running on gm.events, including the Focus started above, two
        // seconds after it began.
        gm.events.StopAllCoroutines();

        // The reduced count is saved only after the whole animation has played.
        AppPrefs.SetInt("_uiCntChvs_", count);

        /// <summary>
        /// EVENTOS FINAIS, CALLBACK E SAVE
        /// </summary>

        if (c != null)//se existe um callback
        {
            gm.activatedPlayer.GetComponent<PlayerController>().anim.SetBool("usaChave", false);
            gm.activatedPlayer.GetComponent<PlayerController>().anim.SetBool("cantMove", false);
            gm.mainCanvasGraphicRaycast.enabled = true;
            gm.events.CanMovePlayer(true);
            c(true);
        }
    }

    /// <summary>
    /// parameters[0] is a boxed int delay and parameters[1] a bool that, when true, lights the
    /// pending icon and schedules a return up after 3 seconds. Any running tween is destroyed first
    /// so only one tween moves the panel. With iniPos (0, 120) the target is (0, -120).
    /// </summary>
    public void MoveChaveMenuDown(object[] parameters)
    {
        if (nt != null)
        {
            Object.Destroy(nt.gameObject);
        }

        Vector2 ini = new Vector2(iniPos.x, iniPos.y * -1);
        NightTweenParams tween;
        // The cast needs a boxed int; a boxed float here would throw InvalidCastException.
        float timeOut = (int)parameters[0];
        if ((bool)parameters[1])
        {
            tween = new NightTweenParams()
                .Property(NTPropType.rectTransformAnchoredPosition, ini)
                .OnFinish(() =>
                {
                    if (add)
                    {
                        if (!endGame)
                        {
                            menuChave.transform.GetChild(count - 1).GetComponent<Image>().color = staticCatched;
                            foreach (Transform child in menuChave.transform.GetChild(count - 1).transform)
                            {
                                child.gameObject.SetActive(true);
                            }
                        }
                        else
                        {
                            menuMedalhao.transform.GetChild(count - 1).GetComponent<Image>().color = staticCatched;
                            foreach (Transform child in menuMedalhao.transform.GetChild(count - 1).transform)
                            {
                                child.gameObject.SetActive(true);
                            }
                        }
                        add = false;
                    }
                })
                .OnFinishWithParameters(MoveChaveMenuUp, new object[] { 3 })
                .Delay(timeOut)
                .Ease(ease);
        }
        else
        {
            tween = new NightTweenParams()
                .Property(NTPropType.rectTransformAnchoredPosition, ini)
                .Delay(timeOut)
                .Ease(ease);
        }

        nt = NightTween.Create(gameObject, speed, tween);
    }

    /// <summary>
    /// Reads only parameters[0] as the delay, so extra entries such as the false passed by
    /// CallChaveMenu are ignored.
    /// </summary>
    void MoveChaveMenuUp(object[] parameters)
    {
        Vector2 final = new Vector2(iniPos.x, iniPos.y);
        NightTweenParams tween;
        float timeOut = (int)parameters[0];
        tween = new NightTweenParams()
            .Property(NTPropType.rectTransformAnchoredPosition, final)
            .OnFinish(() =>
            {
                moveDown = false;
            })
            .Delay(timeOut)
            .Ease(ease);
        nt = NightTween.Create(gameObject, speed, tween);
    }

    /// <summary>
    /// actv false slides the panel down with no automatic return and sets moveDown; true slides it
    /// up with no delay.
    /// </summary>
    public void CallChaveMenu(bool actv)
    {
        if (nt != null)
        {
            Object.Destroy(nt.gameObject);
        }

        if (!actv)
        {           
            MoveChaveMenuDown(new object[] { 0, false });
            moveDown = true;
        }
        else
        {
            MoveChaveMenuUp(new object[] { 0, false });
        }
    }
    #endregion PUBLIC_METHODS
}
