using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameMaster : MonoBehaviour
{
    #region Variables
    public static GameMaster Instance;

    public delegate void OnResume();
    public delegate void OnPause();
    //Resume: todo frame com o jogo rodando; Pause: todo frame com o jogo pausado
    public event OnResume Resume;
    public event OnPause Pause;

    public GameObject playerTimo;
    public GameObject playerClarice;
    public GameObject activatedPlayer;
    public GameObject targetPlayer;
    public Camera cam;
    public CameraFade cameraFade;
    public BoundCamera boundCamera;
    public Canvas mainCanvas;
    public GraphicRaycaster mainCanvasGraphicRaycast;
    public EventClick evntClick;
    public Events events;
    public SoundController soundController;
    public UIController uiController;
    public Button changeCharacter;
    public Image btTimo;
    public Image btClarice;

    //indexados por (int)WORLD
    public List<GameObject> worlds = new List<GameObject>();
    public List<GameObject> worldGO = new List<GameObject>();
    public WORLD worldNow = WORLD.Van;
    public List<bool> livrosAtivos = new List<bool> { false, false, false, false, false, true };

    public List<GameObject> chavesColetadas = new List<GameObject>();
    public List<GameObject> touchableGO = new List<GameObject>();
    public int getChaves;
    public int incrementChaves;
    public demoJalvavan demo;

    //posicao do botao do personagem ativo (maior) e do outro (menor)
    public static Vector2 staticBtMaiorUI;
    public static Vector2 staticBtMenorUI;

    private bool paused;
    private bool playersSet;
    #endregion

    #region Methods
    private void Awake()
    {
        Instance = this;

        if (btTimo && btClarice)
        {
            Vector2 posTimo = btTimo.GetComponent<RectTransform>().anchoredPosition;
            Vector2 posClarice = btClarice.GetComponent<RectTransform>().anchoredPosition;
            staticBtMaiorUI = activatedPlayer == playerClarice ? posClarice : posTimo;
            staticBtMenorUI = activatedPlayer == playerClarice ? posTimo : posClarice;
        }
    }

    private void Start()
    {
        Load();
    }

    private void Update()
    {
        //a cena carrega Timo e Clarice ativos (TargetMover_Touch guarda no Start os AILerp_Modify ativos): depois dos Starts, esconde o outro
        if (!playersSet)
        {
            playersSet = true;
            (activatedPlayer == playerClarice ? playerTimo : playerClarice).SetActive(false);
        }
        //chave nova (PlayerController.CatchChave, ChavesCountUI.AddChaveTest): na cena da demo, confere o fim
        if (incrementChaves > 0)
        {
            incrementChaves = 0;
            if (demo)
                demo.CheckGameOver();
        }
        if (!paused)
        {
            if (Resume != null)
                Resume();
        }
        else if (Pause != null)
            Pause();
    }

    public void pause()
    {
        paused = true;
    }

    public void resume()
    {
        paused = false;
    }

    //Fim dos creditos: apaga o progresso (mantem som e _norvaroTeam_) e comeca o jogo de novo
    public void Reset()
    {
        float musicVolume = AppPrefs.GetFloat("musicVolume", 1);
        int sfxVolume = AppPrefs.GetInt("sfxVolume", 1);
        int norvaroTeam = AppPrefs.GetInt("_norvaroTeam_");

        AppPrefs.DeleteAll();
        AppPrefs.SetFloat("musicVolume", musicVolume);
        AppPrefs.SetInt("sfxVolume", sfxVolume);
        AppPrefs.SetInt("_norvaroTeam_", norvaroTeam);

        SceneManager.LoadScene(0);
    }

    //Carrega o que os scripts salvaram, antes do Start deles
    void Load()
    {
        List<ChavePosition> itens = new List<ChavePosition>();
        List<npcController> npcs = new List<npcController>();
        List<CadeadoClass> cadeados = new List<CadeadoClass>();
        for (int i = 0; i < worlds.Count; i++)
        {
            itens.AddRange(worlds[i].GetComponentsInChildren<ChavePosition>(true));
            npcs.AddRange(worlds[i].GetComponentsInChildren<npcController>(true));
            cadeados.AddRange(worlds[i].GetComponentsInChildren<CadeadoClass>(true));
        }

        //itens: ChavePosition.SavePos (posicao local e mundo); efeitos de fogo/agua no Load deles
        for (int i = 0; i < itens.Count; i++)
        {
            if (AppPrefs.HasKey(itens[i].name))
            {
                itens[i].posLocal = AppPrefs.GetPosition(itens[i].name);
                itens[i].GetComponent<ChaveClass>().worldNow = (WORLD)AppPrefs.GetWorld(itens[i].name);
            }
            itens[i].Load();
        }

        //npcs: npcController.Save
        for (int i = 0; i < npcs.Count; i++)
        {
            if (AppPrefs.HasKey(npcs[i].name + "_posNPC_"))
            {
                npcs[i].posLocal = AppPrefs.GetPosition(npcs[i].name + "_posNPC_");
                //o Load faz o Init do npc, que so acha o SpriteRenderer com ele ativo: num mundo desligado, so a posicao
                if (npcs[i].gameObject.activeInHierarchy)
                    npcs[i].Load();
                else
                    npcs[i].transform.localPosition = npcs[i].posLocal;
            }
        }

        //cadeados: CadeadoClass.Save; o Start deles chama o Load
        for (int i = 0; i < cadeados.Count; i++)
        {
            CadeadoClass cadeado = cadeados[i];
            if (AppPrefs.HasKey(cadeado.name + "_statusCadeado_"))
            {
                cadeado.statusResolvido = AppPrefs.GetInt(cadeado.name + "_statusCadeado_");
                cadeado.placedObjectName = AppPrefs.GetString(cadeado.name + "_chaveUsado_");
                if (cadeado.statusResolvido != 0)
                {
                    for (int j = 0; j < itens.Count; j++)
                        cadeado.SetObject = itens[j].gameObject;
                    if (cadeado.npc != null)
                        cadeado.SetObject = cadeado.npc;
                }
            }
        }

        //chaves pegas (PlayerController.CatchChave): ficam fora do mundo (ChaveLivro.OnEnable olha chavesColetadas)
        for (int i = 0; i < worlds.Count; i++)
            foreach (ChaveLivro chave in worlds[i].GetComponentsInChildren<ChaveLivro>(true))
                if (AppPrefs.GetInt(chave.name + "_chaveLivro_") == 1)
                {
                    chavesColetadas.Add(chave.gameObject);
                    chave.gameObject.SetActive(false);
                    getChaves++;
                }

        //livros desbloqueados (UnlockWorld)
        for (int i = 0; i < livrosAtivos.Count; i++)
        {
            if (AppPrefs.GetInt("_livro_" + i) == 1)
                livrosAtivos[i] = true;
        }

        //chaves que o livro atual pede (UnlockWorld / ChavesCountUI)
        ChavesCountUI.qntUiChave = AppPrefs.GetInt("_qntUIChv_");
    }
    #endregion
}
