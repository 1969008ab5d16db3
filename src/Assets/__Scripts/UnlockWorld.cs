/*
 * A book in the world that costs keys to open. UseKeys optionally checks a purchase, then passes
 * qntUnlockBook to ChavesCountUI.UsaChave with Unlock as the callback. Unlock gets true after the
 * key animation, or false at once when the player has too few keys. On success it saves the book
 * as active, turns off this component, its tip and its collider, rescans the pathfinding graph,
 * and resizes the key row according to which book was opened.
 */
using UnityEngine;
public class UnlockWorld : MonoBehaviour
{
    #region VARIAVEIS
    [SerializeField]
    int qntUnlockBook;
    [SerializeField]
    int worldLivro;
    GameMaster gm;
    Tips tips;
    public BoxCollider2D boxCollider;
    SpriteRenderer spriteRenderer;
    [SerializeField]
    GameObject dicaObj;
    [SerializeField]
    LivrosHubUnlock livrosHub;
    [SerializeField]
    bool needBuy;
    public SpriteRenderer livroBP;
    public Transform centerPoint;
    #endregion
    #region UNITY_METHODS
    void Start()
    {
        gm = GameMaster.Instance;
        tips = GetComponent<Tips>();
        boxCollider = GetComponent<BoxCollider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
    }
    #endregion
    #region PUBLIC_FUNCTIONS
    public void UseKeys()
    {
        bool allowedBuy = true;
        
        // Only books flagged needBuy ask InAppHandler; when it refuses, the purchase panels open
        // and no keys are spent.
        if (needBuy)
        {
            allowedBuy = InAppHandler.ReturnCompra();
        }

        if (allowedBuy)
        {
            ChavesCountUI.UsaChave(qntUnlockBook, Unlock, this.gameObject);
        }
        else
        {
            UIController.instance.ActvePainel(1);
            UIController.instance.ActivePnCompra(1);
        }
    }
    public void Unlock(bool hasKeys)
    {
        if (hasKeys)
        {
            
            // Picks the hub button for this book. Book 1 opened while book 2 is inactive moves to
            // sibling index 2, and book 2 opened while book 1 is active uses child 1 instead.
            GameObject book = gm.uiController.pnWorldLivros.transform.GetChild(worldLivro).gameObject;
            if (worldLivro == 1 && !gm.livrosAtivos[2])
            {
                book.transform.SetSiblingIndex(worldLivro + 1);
                Debug.Log(gm.uiController.pnWorldLivros.transform.GetChild(worldLivro + 1).name);
            }
            else if (worldLivro == 2 && gm.livrosAtivos[1])
            {
                book = gm.uiController.pnWorldLivros.transform.GetChild(worldLivro - 1).gameObject;
            }
            else if (worldLivro == 2 && !gm.livrosAtivos[1])
            {
                Debug.Log(gm.uiController.pnWorldLivros.transform.GetChild(worldLivro).name);
            }
            AppPrefs.SetInt("_livro_" + worldLivro, 1);
            gm.livrosAtivos[worldLivro] = true;    
            book.GetComponent<UiWorldButton>().newUnlocked.SetActive(true);
            gm.uiController.livroNovo.SetActive(true);
            enabled = false;
            dicaObj.SetActive(false);          

            AstarPath.active.Scan();
            boxCollider.enabled = false;      

            // Each case sets the new key row size and qntUiChave. For example, case 3 gives a row
            // of 3 and unlocks books 2 and 1 in the hub, saving their flags as 0.
            switch (worldLivro)
            {
                case 4:
                    gm.uiController.chavesCountUI.AddChaveUI(1);
                    StartCoroutine(gm.events.Focus(4, centerPoint.position));
                    livrosHub.UnlockNext(worldLivro - 1);
                    AppPrefs.SetInt("_livro_" + (worldLivro - 1), 0);
                    ChavesCountUI.qntUiChave = 1;
                    break;
                case 3:
                    gm.uiController.chavesCountUI.AddChaveUI(3);
                    StartCoroutine(gm.events.Focus(4, centerPoint.position));
                    livrosHub.UnlockNext(worldLivro - 1);
                    livrosHub.UnlockNext(worldLivro - 2);
                    AppPrefs.SetInt("_livro_" + (worldLivro - 1), 0);
                    AppPrefs.SetInt("_livro_" + (worldLivro - 2), 0);
                    ChavesCountUI.qntUiChave = 3;

                    break;
                case 2:
                    // livrosAtivos[worldLivro] was set true above, so only the other book of the
                    // pair 1 and 2 decides this: the first of them opened gives 3 keys, the second
                    // gives 5 and unlocks book 0.
                    if (!gm.livrosAtivos[2] || !gm.livrosAtivos[1])
                    {
                        gm.uiController.chavesCountUI.AddChaveUI(3);
                        StartCoroutine(gm.events.Focus(0.5f, gm.activatedPlayer.transform.position));
                        ChavesCountUI.qntUiChave = 3;
                    }
                    else
                    {
                        gm.uiController.chavesCountUI.AddChaveUI(5);
                        StartCoroutine(gm.events.Focus(4, centerPoint.position));
                        livrosHub.UnlockNext(worldLivro - 2);
                        AppPrefs.SetInt("_livro_" + (worldLivro - 2), 0);
                        ChavesCountUI.qntUiChave = 5;
                    }
                    break;
                case 1:
                    if (!gm.livrosAtivos[2] || !gm.livrosAtivos[1])
                    {
                        gm.uiController.chavesCountUI.AddChaveUI(3);
                        StartCoroutine(gm.events.Focus(0.5f, gm.activatedPlayer.transform.position));
                        ChavesCountUI.qntUiChave = 3;
                    }
                    else
                    {
                        gm.uiController.chavesCountUI.AddChaveUI(5);
                        StartCoroutine(gm.events.Focus(4, centerPoint.position));
                        livrosHub.UnlockNext(worldLivro - 1);
                        AppPrefs.SetInt("_livro_" + (worldLivro - 1), 0);
                        ChavesCountUI.qntUiChave = 5;
                    }
                    break;
                // Any other index leaves an empty key row and switches the panel to the end-game
                // medallion row.
                default:
                    gm.uiController.chavesCountUI.AddChaveUI(0);
                    StartCoroutine(gm.events.Focus(0.5f, gm.activatedPlayer.transform.position));
                    ChavesCountUI.qntUiChave = 0;
                    ChavesCountUI.EndGameMenu();
                    break;
            }
            
            AppPrefs.SetInt("_qntUIChv_", ChavesCountUI.qntUiChave);        

        }
        else
        {
            // Too few keys: the panel slides down to show the count and returns on its own.
            Debug.Log("qntade insuficiente de chaves");
            gm.uiController.chavesCountUI.MoveChaveMenuDown(new object[] { 0, true });
        }
    }
    #endregion
}
