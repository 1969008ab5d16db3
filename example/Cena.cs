// The host's part: builds the game's scene as Unity would load it (objects, components and the fields the
// scene sets, the prefabs registered as engine assets, the button and animation-event wiring), then starts it.
using System;
using System.Collections.Generic;
using System.Reflection;
using Pathfinding;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Cena holds one loaded scene: the fields point at the objects that Program and the `extra`
/// actions reach after the build. The static helpers (Obj, Box, Sprite, UI, Set, Muro, Clips) are
/// what Constroi and Demo build it with.
/// </summary>
public class Cena
{
	/// <summary>
	/// These are layer indices, so masks shift them. Toque gives 1 &lt;&lt; 8 = 256 for the click
	/// and target masks, and A* treats Base and Obstaculo as obstacles with (1 &lt;&lt; 10) | (1
	/// &lt;&lt; 9) = 1536.
	/// </summary>
	public const int Toque = 8, Base = 9, Obstaculo = 10; // Base: what a padlock stands on (walls, on 10, refuse a dropped item)
	public GameMaster gm;
	public GameObject timo, clarice, target, cam, canvas, hub, mundo, item, cadeado, passagem, chave;
	/// <summary>
	/// Constroi fills this list with the five hub books in index order. The same list is handed to
	/// LivrosHubUnlock.unlockWorlds, so both names share one list.
	/// </summary>
	public List<UnlockWorld> livrosHub = new List<UnlockWorld>();
	public Button btMochila;
	public Image btTimo, btClarice;
	/// <summary>
	/// These are the six world buttons in creation order, which is the order of `nomes` and of the
	/// (WORLD)i cast. Index 5 is the hub's button.
	/// </summary>
	public List<GameObject> livros = new List<GameObject>();
	public ChavesCountUI chavesUI;
	public UIController ui;
	public Button btPause;
	public AgeGatePopUp ageGate;
	public GameObject pnSplash;

	public static Cena Atual; // the scene loaded now (SceneManager.LoadScene builds it again)

	// builds the scene; `extra` adds to it before it starts (as a test scene would hold more objects)
	public static Cena Monta(string prefs = null, Action<Cena> extra = null)
	{
		// The order matters: the old scene is cleared and the prefs path and screen size are set
		// before anything is built, and the scene is built before StartScene, so every component
		// already exists when the scene starts.
		Host.Clear();
		PlayerPrefs.FilePath = prefs;
		// 1920x1080 matches the canvas sizeDelta and the CanvasScaler reference resolution set in
		// Constroi.
		Screen.width = 1920; Screen.height = 1080;
		// A reload ignores the scene index `i` and rebuilds through Carrega with the same `extra`,
		// so a reloaded scene gets the same additions as the first one.
		Host.SceneLoader = i => Carrega(extra);
		Carrega(extra);
		Host.StartScene();
		return Atual;
	}

	// the demo's scene (demoJalvavan): the game under a start screen whose tap StartGame fades, the camera fade off
	// until then, and the end screen that the fourth key shows; its button, once on, starts again (ResetGame)
	public static void Demo(Cena k)
	{
		var demo = new GameObject("Demo").AddComponent<demoJalvavan>();
		// With gm.demo set, Program.Tela reports DemoFim or DemoInicio in place of the UI panel.
		k.gm.demo = demo;
		k.gm.cameraFade.enabled = false;
		// Both demo screens are 1920x1080 at the centre, so each covers the whole canvas.
		demo.startMenu = UI("DemoInicio", k.canvas, Vector2.zero, new Vector2(1920, 1080));
		demo.imgStart = demo.startMenu.GetComponent<Image>();
		demo.startMenu.AddComponent<Button>().onClick.AddListener(demo.StartGame);
		demo.fimMenu = UI("DemoFim", k.canvas, Vector2.zero, new Vector2(1920, 1080));
		demo.imgEnd = demo.fimMenu.GetComponent<Image>();
		demo.imgEnd.color = demo.fadeColorOut;
		var bt = demo.fimMenu.AddComponent<Button>();
		bt.onClick.AddListener(demo.ResetGame);
		bt.enabled = false;
		demo.fimMenu.SetActive(false);
	}

	// the game's scene opens on the splash screen (UIController.painelStatus starts at Splashscreen); tests start past it
	public static void Abertura(Cena k) => k.pnSplash.SetActive(true);

	static void Carrega(Action<Cena> extra)
	{
		// Atual is replaced before Constroi runs and `extra` runs after it. An extra therefore
		// sees the finished scene, but references kept from an earlier load still point at the old
		// objects.
		Atual = new Cena();
		Atual.Constroi();
		extra?.Invoke(Atual);
	}

	/// <summary>
	/// The tag and layer are set first, and the position is set after SetParent, so `pos` is always
	/// a world position whatever the parent. A null parent leaves the object at the root.
	/// </summary>
	public static GameObject Obj(string name, GameObject parent, Vector3 pos, string tag = "Untagged", int layer = 0)
	{
		var go = new GameObject(name);
		go.tag = tag; go.layer = layer;
		if (parent != null) go.transform.SetParent(parent.transform);
		go.transform.position = pos;
		return go;
	}

	/// <summary>
	/// The collider is returned so callers can disable it (the hub books) or reach its gameObject
	/// (the Fantasia keys).
	/// </summary>
	public static BoxCollider2D Box(GameObject go, float w, float h, bool trigger)
	{
		var b = go.AddComponent<BoxCollider2D>();
		b.size = new Vector2(w, h); b.isTrigger = trigger;
		return b;
	}

	/// <summary>
	/// Each renderer gets its own new Sprite instance.
	/// </summary>
	public static GameObject Sprite(string name, GameObject parent, Vector3 pos, string tag = "Untagged", int layer = 0)
	{
		var go = Obj(name, parent, pos, tag, layer);
		go.AddComponent<SpriteRenderer>().sprite = new Sprite();
		return go;
	}

	/// <summary>
	/// Unlike Obj, this reads parent.transform with no null check, so `parent` must not be null.
	/// Every UI object gets an Image, which is why callers can always GetComponent&lt;Image&gt;()
	/// on the result.
	/// </summary>
	public static GameObject UI(string name, GameObject parent, Vector2 pos, Vector2 size, string tag = "Untagged")
	{
		var go = new GameObject(name);
		go.tag = tag;
		var rt = go.AddComponent<RectTransform>();
		rt.SetParent(parent.transform);
		rt.localScale = Vector3.one;
		rt.anchoredPosition = pos; rt.sizeDelta = size;
		go.AddComponent<Image>();
		return go;
	}

	// a [SerializeField] private field, as the scene sets it
	public static void Set(object o, string field, object value)
	{
		// The search walks from the runtime type up through each base type, because GetField with
		// NonPublic does not return private fields declared on a base class. If no type has the
		// field it throws, so a renamed field fails the build rather than being skipped.
		for (var t = o.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null) { f.SetValue(o, value); return; }
		}
		throw new MissingFieldException(o.GetType().Name, field);
	}

	static Animator Anim(GameObject go)
	{
		var a = go.AddComponent<Animator>();
		// Both animator layers 0 and 1 start on "Idle".
		a.Play("Idle", 0); a.Play("Idle", 1);
		return a;
	}

	/// <summary>
	/// Both characters are built here and differ only in ehClarice and name. The target must
	/// already exist, because every AIDestinationSetter points at the single shared target
	/// transform; Constroi builds it first for that reason.
	/// </summary>
	GameObject Player(string name, Vector3 pos, bool ehClarice)
	{
		var p = Sprite(name, null, pos, "Player");
		Box(p, 0.6f, 0.6f, true);
		p.AddComponent<Seeker>();
		var lerp = p.AddComponent<AILerp_Modify>();
		lerp.speed = 3;
		p.AddComponent<AIDestinationSetter>().target = target.transform;
		var pc = p.AddComponent<PlayerController>();
		pc.anim = Anim(p);
		pc.clarice = ehClarice;
		pc.audioScript = p.AddComponent<PlayerAudio>();
		pc.audioScript.source = p.AddComponent<AudioSource>();
		// The clip names are efeito0..efeito4 and passo0, passo1.
		pc.audioScript.efeitos = Clips("efeito", 5);
		pc.audioScript.passosPadrao = Clips("passo", 2);
		// The balloon sits one unit above the player.
		var balao = Obj("Balao", p, pos + new Vector3(0, 1, 0));
		pc.balaoTip = balao.AddComponent<BalaoTip>();
		pc.balaoTip.balao = Sprite("Desenho", balao, balao.transform.position);
		pc.balaoTip.spriteImg = pc.balaoTip.balao.GetComponent<SpriteRenderer>();
		// BalaoTip.OnEnable reactivates the drawing and subscribes to Resume. With both off here,
		// the balloon stays hidden until something enables the component.
		pc.balaoTip.balao.SetActive(false);
		pc.balaoTip.enabled = false;
		// Mao holds an empty Chave_Anim child at the player's position.
		var mao = Obj("Mao", p, pos);
		Obj("Chave_Anim", mao, pos);
		return p;
	}

	/// <summary>
	/// The names are `name` plus the index, for example Clips("ui", 6) gives ui0..ui5.
	/// </summary>
	public static List<AudioClip> Clips(string name, int n)
	{
		var l = new List<AudioClip>();
		for (int i = 0; i < n; i++) l.Add(new AudioClip { name = name + i });
		return l;
	}

	/// <summary>
	/// The world is appended to both gm.worlds and gm.worldGO, so its index in each list equals
	/// creation order. UiWorldButton.PutMeInMyWorld relies on that when it indexes
	/// worlds[(int)worldButton].
	/// </summary>
	GameObject Mundo(string name, bool ativo)
	{
		var m = Obj(name, null, Vector3.zero);
		m.AddComponent<AnalyticsInfos>();
		m.SetActive(ativo);
		gm.worlds.Add(m);
		gm.worldGO.Add(m);
		return m;
	}

	/// <summary>
	/// The step order carries dependencies: the target comes before the players, the camera before
	/// the canvas (worldCamera) and before the book listeners that capture `fade`, and the hub (set
	/// after the world loop) before the end-game positions and hub books that parent to it.
	/// </summary>
	void Constroi()
	{
		var g = new GameObject("GameMaster");
		gm = g.AddComponent<GameMaster>();
		var events = g.AddComponent<Events>();
		var click = g.AddComponent<EventClick>();
		ui = g.AddComponent<UIController>();
		var sound = g.AddComponent<SoundController>();
		gm.events = events; gm.evntClick = click; gm.uiController = ui; gm.soundController = sound;
		gm.worlds = new List<GameObject>(); gm.worldGO = new List<GameObject>();
		// The click mask is 1 << 8 = 256, so clicks only hit objects on the Toque layer, like the
		// ground, the item, the padlock and the hub books.
		click.mask = 1 << Toque;
		click.clickItem = new AudioClip { name = "clickItem" };
		click.uiObjectFollow = new List<Image>();
		click.cantCatchItem = new Sprite(); click.onlyTimo = new Sprite();
		click.canFollowPlayer = true;
		// Each character has three face sprites.
		events.FeicaoPersonagemTimo = new List<Sprite> { new Sprite(), new Sprite(), new Sprite() };
		events.FeicaoPersonagemClarice = new List<Sprite> { new Sprite(), new Sprite(), new Sprite() };
		events.timeFeicao = 2;

		// som
		sound.source = g.AddComponent<AudioSource>();
		sound.sourceSFXMain = g.AddComponent<AudioSource>();
		sound.sourceSFX = new List<AudioSource>();
		// The six music fields are set by name through Set, each getting a clip named after its
		// own field.
		foreach (var f in new[] { "medievalBGM", "dinossauroBGM", "detetiveBGM", "fantasiaBGM", "pirataBGM", "vanBGM" })
			Set(sound, f, new AudioClip { name = f });
		ui.sfxSourceUI = g.AddComponent<AudioSource>();
		ui.sfxAudios = Clips("ui", 6);

		// alvo do toque
		target = Obj("Target", null, new Vector3(-5, 0, 0), "playerTarget");
		gm.targetPlayer = target;
		var mover = target.AddComponent<TargetMover_Touch>();
		mover.mask = 1 << Toque; mover.target = target.transform;
		mover.onlyOnDoubleClick = true; mover.use2D = true;
		target.AddComponent<Animator>();

		timo = Player("Timo", new Vector3(-5, 0, 0), false);
		clarice = Player("Clarice", new Vector3(-5, 0, 0), true); // active at load: GameMaster hides her after the Starts
		gm.playerTimo = timo; gm.playerClarice = clarice; gm.activatedPlayer = timo;
		gm.chavesColetadas = new List<GameObject>(); gm.touchableGO = new List<GameObject>();

		// camera
		cam = Obj("Main Camera", null, new Vector3(0, 0, -10), "MainCamera");
		var camera = cam.AddComponent<Camera>();
		// An orthographic size of 4 shows 8 world units of height; at 1920/1080 that is about 14.2
		// units wide, enough for the 13x7 ground boxes.
		camera.orthographic = true; camera.orthographicSize = 4;
		gm.cam = camera;
		var bound = cam.AddComponent<BoundCamera>();
		// Because min and max are the same point, the bounded camera stays at (0,0,-10).
		bound.minCameraPos = new Vector3(0, 0, -10); bound.maxCameraPos = new Vector3(0, 0, -10);
		Set(bound, "smoothTimeX", 0.2f); Set(bound, "smoothTimeY", 0.2f); Set(bound, "bounds", true);
		Set(bound, "smoothFocus", 3f); Set(bound, "movementThreshold", 1f);
		gm.boundCamera = bound;
		var fade = cam.AddComponent<CameraFade>();
		// The fade sprite is one unit in front of the camera, at z = -9.
		fade.spriteFade = Sprite("Fade", cam, cam.transform.position + new Vector3(0, 0, 1)).GetComponent<SpriteRenderer>();
		fade.fadeTime = 1;
		gm.cameraFade = fade;

		// canvas
		canvas = new GameObject("Canvas");
		canvas.tag = "EventSystem";
		canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
		var cv = canvas.AddComponent<Canvas>();
		cv.worldCamera = camera;
		canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
		gm.mainCanvas = cv;
		gm.mainCanvasGraphicRaycast = canvas.AddComponent<GraphicRaycaster>();
		// The EventSystem lives on the canvas and is handed to the target mover.
		mover.eventSystem = canvas.AddComponent<EventSystem>();

		var painelFeicao = UI("PainelFeicao", canvas, new Vector2(-700, 300), new Vector2(200, 200));
		painelFeicao.SetActive(false);
		var painelTutorial = UI("PainelTutorial", canvas, new Vector2(0, -700), new Vector2(1200, 300));
		UI("Texto", painelTutorial, Vector2.zero, new Vector2(1100, 250)).AddComponent<Text>();
		painelTutorial.SetActive(false);
		Set(events, "painelFeicao", painelFeicao); Set(events, "painelTutorial", painelTutorial);

		// chaves
		var pnChaves = UI("Chaves", canvas, new Vector2(0, 600), new Vector2(600, 120));
		chavesUI = pnChaves.AddComponent<ChavesCountUI>();
		UI("MenuChave", pnChaves, Vector2.zero, new Vector2(600, 120));
		var medalhao = UI("MenuMedalhao", pnChaves, Vector2.zero, new Vector2(600, 120));
		chavesUI.notCatched = new Color(0, 0, 0, 0.5f); chavesUI.catched = Color.white;
		// The three medallions sit at x = -150, 0 and 150 and start with the notCatched
		// half-transparent black.
		for (int i = 0; i < 3; i++) UI("Medalhao" + i, medalhao, new Vector2(-150 + 150 * i, 0), new Vector2(100, 100)).GetComponent<Image>().color = chavesUI.notCatched;
		medalhao.SetActive(false);
		var chaveUI = UI("ChaveUI", canvas, Vector2.zero, new Vector2(100, 100));
		// The same object is registered under the asset path "Prefebs/ChaveUI" and kept as
		// chavesUI.chaves.
		Host.RegisterAsset("Prefebs/ChaveUI", chaveUI);
		chavesUI.chaves = chaveUI;
		Set(chavesUI, "speed", 0.5f);
		ui.chavesCountUI = chavesUI;

		// livros (um botão por mundo, na ordem de WORLD) e o hub
		var pnLivros = UI("PnWorldLivros", canvas, new Vector2(0, 0), new Vector2(1500, 300));
		chavesUI.pnWorldLivros = pnLivros;
		ui.pnWorldLivros = pnLivros;
		ui.livroNovo = UI("LivroNovo", canvas, new Vector2(860, -300), new Vector2(60, 60));
		ui.livroNovo.SetActive(false);

		// a mochila é o botão dos livros que não é um livro (tag BookUIChangeWorld sem UiWorldButton)
		btMochila = UI("BtMochila", canvas, new Vector2(860, -440), new Vector2(150, 150), "BookUIChangeWorld").AddComponent<Button>();
		// The backpack button only opens the book list; the books themselves change the world.
		btMochila.onClick.AddListener(ui.AtivaListaLivros);
		var mundos = new List<GameObject>();
		string[] nomes = { "Medieval", "Dinossauro", "Detetive", "Fantasia", "Piratas", "Van" };
		for (int i = 0; i < 6; i++)
		{
			var m = Mundo(nomes[i], i == 5);
			mundos.Add(m);
			var chao = Obj("Chao", m, Vector3.zero, "ground", Toque);
			Box(chao, 13, 7, true);
			var pos = Obj("PosWorld", m, new Vector3(-5, 0, 0));
			// Books 0 to 4 go in pnLivros at x = -600 + 300*i, which gives -600, -300, 0, 300 and
			// 600. The hub book (i = 5) goes straight on the canvas at (0,-300), since 5 % 5 is 0.
			// A scale of zero keeps every book invisible at load.
			var bt = UI("Livro" + nomes[i], i < 5 ? pnLivros : canvas, new Vector2(-600 + 300 * (i % 5), i < 5 ? 0 : -300), new Vector2(200, 250), "BookUIChangeWorld");
			bt.transform.localScale = Vector3.zero;
			var button = bt.AddComponent<Button>();
			button.targetGraphic = bt.GetComponent<Image>();
			var uw = bt.AddComponent<UiWorldButton>();
			uw.bt_PnLivros = btMochila; uw.posWorld = pos.transform; uw.worldButton = (WORLD)i;
			uw.newUnlocked = UI("Novo", bt, new Vector2(80, 100), new Vector2(40, 40));
			uw.newUnlocked.SetActive(false);
			// `bt` is declared inside the loop body, so each listener gets its own button; `i`
			// itself is not captured.
			button.onClick.AddListener(() => fade.ChangeWorld(bt));
			livros.Add(bt);
			if (i == 5) ui.btHub = bt;
		}
		// Only the hub (index 5) was created active. `mundo` is the fifth world, Piratas, where
		// the first puzzle is built below.
		mundo = mundos[4]; hub = mundos[5];
		pnLivros.GetComponent<Image>().enabled = false;
		pnLivros.SetActive(false);

		Set(ui, "btMochila", btMochila.gameObject);
		Set(ui, "imageBackpack", new List<Sprite> { new Sprite(), new Sprite() });
		Set(ui, "nightTweenList", new List<GameObject>());

		// The two static positions mark the larger and smaller portrait spots. Timo takes the
		// larger and Clarice the smaller, also shrunk to 0.8.
		GameMaster.staticBtMaiorUI = new Vector2(-860, -400); GameMaster.staticBtMenorUI = new Vector2(-700, -440);
		// um botão só (changeCharacter) com os dois retratos
		var pers = UI("BT_Pers", canvas, Vector2.zero, new Vector2(1920, 1080));
		pers.GetComponent<Image>().enabled = false;
		gm.changeCharacter = pers.AddComponent<Button>();
		gm.changeCharacter.onClick.AddListener(events.ChangeCharacter);
		btTimo = UI("BT_Pers_Timo", pers, GameMaster.staticBtMaiorUI, new Vector2(150, 150)).GetComponent<Image>();
		btClarice = UI("BT_Pers_Clarice", pers, GameMaster.staticBtMenorUI, new Vector2(150, 150)).GetComponent<Image>();
		btClarice.transform.localScale = new Vector3(.8f, .8f, .8f);
		gm.btTimo = btTimo; gm.btClarice = btClarice;

		// painéis do menu, pelo índice de PainelStatus
		var painelMenu = UI("PainelMenu", canvas, Vector2.zero, new Vector2(1920, 1080));
		painelMenu.GetComponent<Image>().enabled = false;
		Set(ui, "painelMenu", painelMenu);
		// This child order must match PainelStatus (Pause 0, Compra 1, NewGame 2, AgeRestrict 3,
		// Splashscreen 4). The GetChild(k) lookups below depend on it, so inserting a panel
		// earlier would shift every later index.
		string[] paineis = { "Pause", "Compra", "NewGame", "AgeRestrict", "Splashscreen" };
		foreach (var p in paineis) UI("Pn" + p, painelMenu, Vector2.zero, new Vector2(1000, 700)).SetActive(false);
		ui.disableAndroid = new List<GameObject>();
		// Both purchase sub-panels hang under child 1, the Compra panel.
		ui.pnCompras = new List<GameObject> { UI("Compra0", painelMenu.transform.GetChild(1).gameObject, Vector2.zero, new Vector2(900, 600)), UI("Compra1", painelMenu.transform.GetChild(1).gameObject, Vector2.zero, new Vector2(900, 600)) };
		ui.pnCompraRestaurada = UI("CompraRestaurada", canvas, Vector2.zero, new Vector2(600, 300));
		ui.pnCompraRestaurada.SetActive(false);
		var toggles = new Toggle[2];
		for (int i = 0; i < 2; i++)
		{
			// Both toggles sit in the Pause panel, music at x = -200 and effects at x = 200.
			var t = UI(i == 0 ? "TgMusica" : "TgEfeitos", painelMenu.transform.GetChild(0).gameObject, new Vector2(-200 + 400 * i, 0), new Vector2(150, 150));
			toggles[i] = t.AddComponent<Toggle>();
			toggles[i].graphic = UI("Check", t, Vector2.zero, new Vector2(100, 100)).GetComponent<Image>();
		}
		sound.musicToggle = toggles[0]; sound.sfxToggle = toggles[1];
		// The effect sources are the two AudioSources that Player added and the UI source.
		// sound.source and sourceSFXMain are not in this list.
		sound.sourceSFX.AddRange(new[] { timo.GetComponent<AudioSource>(), clarice.GetComponent<AudioSource>(), ui.sfxSourceUI });

		// os botões dos painéis: pausa; fechar (DesactvPainel não retoma o jogo: o botão chama também gm.resume, como CallPurchase faz)
		Button Bt(string n, GameObject pai, Vector2 pos, params UnityEngine.Events.UnityAction[] calls)
		{
			var b = UI(n, pai, pos, new Vector2(120, 120)).AddComponent<Button>();
			foreach (var f in calls) b.onClick.AddListener(f);
			return b;
		}
		GameObject pnPause = painelMenu.transform.GetChild(0).gameObject, pnCompra = painelMenu.transform.GetChild(1).gameObject;
		GameObject pnIdade = painelMenu.transform.GetChild(3).gameObject, pnSplash = painelMenu.transform.GetChild(4).gameObject;
		// Index 0 is the Pause panel.
		btPause = Bt("BtPause", canvas, new Vector2(860, 440), () => ui.ActvePainel(0));
		Bt("BtFechar", pnPause, new Vector2(430, 280), ui.DesactvPainel, gm.resume);
		Bt("BtMaisJogos", pnPause, new Vector2(-200, -230), ui.MoreGamesButton);
		Bt("BtLoja", pnPause, new Vector2(200, -230), () => ui.ActvePainel(1), () => ui.ActivePnCompra(0));
		Bt("BtComprar", pnCompra, new Vector2(-200, -230), ui.BuyGame);
		Bt("BtRestaurar", pnCompra, new Vector2(200, -230), ui.RestorePurchase);
		Bt("BtFechar", pnCompra, new Vector2(430, 280), ui.DesactvPainel, gm.resume);

		// o portão de idade: o problema por extenso, a resposta, os dígitos e o X (Cancel)
		ageGate = pnIdade.AddComponent<AgeGatePopUp>();
		ageGate.problemText = UI("Problema", pnIdade, new Vector2(0, 250), new Vector2(800, 100)).AddComponent<Text>();
		ageGate.inputText = UI("Resposta", pnIdade, new Vector2(0, 120), new Vector2(600, 100)).AddComponent<Text>();
		ageGate.defaultColor = Color.black; ageGate.rightColor = new Color(0, 1, 0, 1); ageGate.wrongColor = new Color(1, 0, 0, 1);
		// The digit is copied into `d` so each closure keeps its own value. The buttons form two
		// rows of five: x = -300 + 150*(i % 5), y = -60 - 140*(i / 5), so digit 7 lands at
		// (0,-200).
		for (int i = 0; i < 10; i++) { int d = i; Bt("Bt" + i, pnIdade, new Vector2(-300 + 150 * (i % 5), -60 - 140 * (i / 5)), () => ageGate.KeyPress(d)); }
		Bt("BtCancelar", pnIdade, new Vector2(430, 280), ui.DesactvPainel, ageGate.Cancel); // o X fecha o portão e volta ao painel de baixo
		ui.pnAgeRestriction = pnIdade;

		// a tela de abertura (Abertura) e os seus botões: jogar; comprar, que a fecha para a loja abrir por cima
		this.pnSplash = pnSplash;
		var splash = pnSplash.AddComponent<SplashScreenScript>();
		splash.praiaGO = UI("Praia", pnSplash, Vector2.zero, new Vector2(1920, 1080));
		splash.logoPraia = UI("LogoPraia", pnSplash, new Vector2(0, 150), new Vector2(600, 300)).GetComponent<Image>();
		// The panel is closed first, then panel 1 (Compra) opens with its sub-panel 0.
		splash.btCompra = Bt("BtCompra", pnSplash, new Vector2(300, -250), ui.DesactvPainel, () => ui.ActvePainel(1), () => ui.ActivePnCompra(0)).gameObject;
		splash.activeGO = new List<GameObject> { Bt("BtJogar", pnSplash, new Vector2(-300, -250), ui.DesactvPainel, gm.resume).gameObject };
		ui.splashScreen = splash;
		pnSplash.AddComponent<CanvasGroup>();

		// o fim do jogo (Events.StartEndGameCG): lugares no hub, a conversa, os créditos e o fim, cada um um CanvasGroup
		var fim = new GameObject("EndGameRefs").AddComponent<EndGameRefs>();
		Set(events, "endGameRefs", fim);
		fim.splashScreenScript = splash;
		fim.logoPraia = UI("LogoNorvaro", pnSplash, new Vector2(0, 400), new Vector2(400, 150));
		fim.txtIniciaGame = UI("TxtIniciaGame", pnSplash, new Vector2(0, -400), new Vector2(600, 100));
		fim.posTimo = Obj("PosTimoFim", hub, new Vector3(-1, 0, 0));
		fim.posClarice = Obj("PosClariceFim", hub, new Vector3(1, 0, 0));
		fim.cameraFocus = Obj("CameraFim", hub, new Vector3(0, 0.5f, 0));
		fim.canvasWorldHUB = Obj("CanvasWorldHUB", hub, new Vector3(0, 3, 0));
		// Grupo makes a full-screen CanvasGroup with the given alpha and active state.
		CanvasGroup Grupo(string n, GameObject pai, float alpha, bool ativo = true)
		{
			var cg = UI(n, pai, Vector2.zero, new Vector2(1920, 1080)).AddComponent<CanvasGroup>();
			cg.alpha = alpha; cg.gameObject.SetActive(ativo);
			return cg;
		}
		fim.pnEndGame = Grupo("PnEndGame", canvas, 0, false);
		// In each pair the first portrait starts at alpha 1 and the second at alpha 0 over the
		// same spot.
		Image Img(string n, float x, Sprite s, float alpha) { var im = UI(n, fim.pnEndGame.gameObject, new Vector2(x, 0), new Vector2(500, 700)).GetComponent<Image>(); im.sprite = s; im.color = new Color(1, 1, 1, alpha); return im; }
		fim.timoEndSprite = new List<Sprite> { new Sprite(), new Sprite(), new Sprite() };
		// Clarice has four end sprites and Timo three.
		fim.clariceEndSprite = new List<Sprite> { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
		fim.timoImg0 = Img("Timo0", -400, fim.timoEndSprite[0], 1); fim.timoImg1 = Img("Timo1", -400, fim.timoEndSprite[1], 0);
		fim.clariceImg0 = Img("Clarice0", 400, fim.clariceEndSprite[0], 1); fim.clariceImg1 = Img("Clarice1", 400, fim.clariceEndSprite[1], 0);
		fim.cenaTalk = UI("CenaTalk", fim.pnEndGame.gameObject, new Vector2(0, 400), new Vector2(800, 200)).AddComponent<Animator>();
		fim.cenaTalk.enabled = false;
		fim.cenaCredito = Grupo("CenaCredito", canvas, 0, false);
		fim.livroCred0 = Grupo("LivroCred0", fim.cenaCredito.gameObject, 1);
		fim.livroCred1 = Grupo("LivroCred1", fim.cenaCredito.gameObject, 0);
		fim.livroCred2 = Grupo("LivroCred2", fim.cenaCredito.gameObject, 0);
		fim.creditos = new List<CanvasGroup> { Grupo("Credito0", fim.livroCred1.gameObject, 0, false), Grupo("Credito1", fim.livroCred1.gameObject, 0, false) };
		fim.cenaFim = Grupo("CenaFim", canvas, 0, false);
		// Fim0 and Fim2 are CanvasGroups at alpha 0. Fim1 is a plain UI object that starts hidden.
		fim.objsFim = new List<GameObject> { Grupo("Fim0", fim.cenaFim.gameObject, 0).gameObject, UI("Fim1", fim.cenaFim.gameObject, Vector2.zero, new Vector2(600, 200)), Grupo("Fim2", fim.cenaFim.gameObject, 0).gameObject };
		fim.objsFim[1].SetActive(false);

		// prefabs e materiais, como os assets do projeto
		var mov = UI("UI_MovingObject", canvas, Vector2.zero, new Vector2(100, 100));
		UI("Fogo", mov, Vector2.zero, new Vector2(100, 100)).SetActive(false);
		UI("Agua", mov, Vector2.zero, new Vector2(100, 100)).SetActive(false);
		var moveUI = mov.AddComponent<MoveObjectsUI>();
		moveUI.delta = new List<float> { 5, -5 };
		moveUI.chaveEnviado = new AudioClip { name = "chaveEnviado" };
		var down = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown }; // o dedo no objeto flutuante o leva
		down.callback.AddListener(moveUI.ClickedObjectUI);
		mov.AddComponent<EventTrigger>().triggers.Add(down);
		Set(moveUI, "tweenGO", new List<GameObject>());
		// Each prefab is deactivated before it is registered as an asset.
		mov.SetActive(false);
		Host.RegisterAsset("Prefebs/UI_MovingObject", mov);
		var sombra = UI("UI_MovingObject_Shadow", canvas, Vector2.zero, new Vector2(100, 100));
		sombra.AddComponent<ShadowObjectUI>();
		Obj("Particulas", sombra, Vector3.zero).AddComponent<ParticleSystem>();
		sombra.SetActive(false);
		Host.RegisterAsset("Prefebs/UI_MovingObject_Shadow", sombra);
		var explode = Obj("ParticleSystemExplode", null, Vector3.zero);
		explode.AddComponent<ParticleSystem>();
		Host.RegisterAsset("Prefebs/ParticleSystemExplode", explode);
		Host.RegisterAsset("Prefebs/Chave_Anim", Sprite("Chave_Anim", null, Vector3.zero));
		Host.RegisterAsset("Materials/Sprite_Glow", new Material { name = "Sprite_Glow" });

		// o hub: os livros que as chaves desbloqueiam, e a área que os ativa
		var area = Obj("LivrosHub", hub, new Vector3(0, 2.5f, 0));
		Box(area, 11, 2.5f, true);
		var lh = area.AddComponent<LivrosHubUnlock>();
		lh.unlockWorlds = livrosHub; lh.masksPassage = new List<GameObject>();
		var masks = new List<Transform>();
		// `masks` is a List, a reference type, so the field holds the same list and the transforms
		// added in the loop appear in it.
		Set(lh, "masksPosition", masks);
		for (int i = 0; i < 5; i++)
		{
			// The books are placed at x = -4, -2, 0, 2 and 4, all at y = 3.
			var livro = Sprite("LivroHub" + i, hub, new Vector3(-4 + 2 * i, 3, 0), "livroWorld", Toque);
			// The book's solid collider starts disabled.
			Box(livro, 1, 1, false).enabled = false;
			livro.AddComponent<Animator>();
			var uw = livro.AddComponent<UnlockWorld>();
			// The counts by index are 0→5, 1→3, 2→3, 3→1 and 4→0.
			Set(uw, "qntUnlockBook", i == 4 ? 0 : i == 3 ? 1 : i == 0 ? 5 : 3);
			Set(uw, "worldLivro", i); Set(uw, "livrosHub", lh);
			Set(uw, "needBuy", i < 3); // só os dois primeiros livros (as quatro chaves da demo) são grátis: os outros pedem o jogo completo
			Set(uw, "dicaObj", Obj("Dica", livro, livro.transform.position));
			uw.livroBP = Sprite("LivroBP", livro, livro.transform.position).GetComponent<SpriteRenderer>();
			// Each book gets its own Centro object, all five at (0,1,0).
			uw.centerPoint = Obj("Centro", hub, new Vector3(0, 1, 0)).transform;
			livrosHub.Add(uw);
			// The closed masks sit at y = -3 and the open positions at y = -4, under each book's
			// x.
			lh.masksPassage.Add(Obj("Mascara" + i, hub, new Vector3(-4 + 2 * i, -3, 0)));
			masks.Add(Obj("MascaraAberta" + i, hub, new Vector3(-4 + 2 * i, -4, 0)).transform);
		}

		// o primeiro livro: um item, um cadeado que segura uma passagem, e uma chave do outro lado
		Muro(mundo, new Vector3(2.5f, 2.25f, 0), 0.5f, 2.5f);
		Muro(mundo, new Vector3(2.5f, -2.25f, 0), 0.5f, 2.5f);
		passagem = Obj("Passagem", mundo, new Vector3(2.5f, 0, 0));
		var bloco = Muro(passagem, new Vector3(2.5f, 0, 0), 0.5f, 2f);
		// DynamicGridObstacle lets the A* graph follow the block when it moves to MoveBlockTo at
		// (2.5,2).
		bloco.AddComponent<DynamicGridObstacle>();
		var pt = passagem.AddComponent<PassagemTrigger>();
		Set(pt, "blockPassage", bloco);
		Set(pt, "moveBlockTo", Obj("MoveBlockTo", passagem, new Vector3(2.5f, 2, 0)).transform);
		Set(pt, "disableAfterColision", new List<GameObject>());
		pt.audioAbrindo = new AudioClip { name = "abrindo" }; pt.audioFechando = new AudioClip { name = "fechando" };

		// The item is a solid, non-trigger box on the Toque layer, so taps can hit it.
		item = Sprite("Espada", mundo, new Vector3(-3, -2, 0), "dynamic", Toque);
		Box(item, 0.8f, 0.8f, false);
		var cc = item.AddComponent<ChaveClass>();
		cc.worldNow = WORLD.Piratas; cc.objAtivo = true;
		item.AddComponent<ChavePosition>();

		cadeado = Sprite("Cadeado", mundo, new Vector3(0, 2, 0), "cadeado", Toque);
		Box(cadeado, 1, 1, true);
		// A 0.6 by 0.6 base on the Base layer sits at the padlock's own position.
		Muro(cadeado, new Vector3(0, 2, 0), 0.6f, 0.6f, Base);
		var cad = cadeado.AddComponent<CadeadoClass>();
		// The sword is the object that fits this padlock, and solving it unlocks the passage.
		cad.perfectObject = item;
		cad.itemEncaixado = new AudioClip { name = "encaixado" }; cad.itemDesencaixado = new AudioClip { name = "desencaixado" };
		cad.chaveDesbloqueada = new AudioClip { name = "desbloqueada" };
		cad.unlock = new List<GameObject> { passagem };
		cad.anim = cadeado.AddComponent<Animator>();

		// The book key sits at x = 5, beyond the wall at x = 2.5.
		chave = Sprite("ChaveLivro", mundo, new Vector3(5, 0, 0));
		Box(chave, 0.6f, 0.6f, true);
		chave.AddComponent<ChaveLivro>();

		// Fantasia: as três chaves que o segundo livro pede; Dinossauro: uma pedra que rola com a inclinação, e o seu tutorial
		for (int i = 0; i < 3; i++) Box(Sprite("ChaveFantasia" + i, mundos[3], new Vector3(-1 + 3 * i, 2 - 2 * i, 0)), 0.6f, 0.6f, true).gameObject.AddComponent<ChaveLivro>();
		var tutorial = mundos[1].AddComponent<TutorialAcelerometer>();
		tutorial.maxTime = 5; tutorial.repeat = 2; tutorial.imgAcel = new Sprite();
		tutorial.inputAccelerometer_obj = Sprite("Pedra", mundos[1], new Vector3(0, -2, 0)).AddComponent<InputAccelerometer>();
		// The stone moves only while tilt.x is beyond ±0.15, clamped to local x -4..4. A tilt of
		// 0.5 at speed 4 over a 0.02 s frame moves it 0.04.
		tutorial.inputAccelerometer_obj.limit = new Vector2(-4, 4);

		// A* sobre os mundos
		var astar = new GameObject("A*").AddComponent<AstarPath>();
		// The grid is 26 by 14 units at 0.5 per node, which is 52 by 28 nodes. Toque is not an
		// obstacle layer, so the ground and items do not block paths.
		astar.center = Vector3.zero; astar.width = 26; astar.depth = 14; astar.nodeSize = 0.5f;
		astar.obstacleLayers = (1 << Obstaculo) | (1 << Base);
	}

	/// <summary>
	/// Walls default to the Obstaculo layer; the padlock's base passes Base instead.
	/// </summary>
	public static GameObject Muro(GameObject parent, Vector3 pos, float w, float h, int layer = Obstaculo)
	{
		var m = Obj("Muro", parent, pos, "Untagged", layer);
		Box(m, w, h, false);
		return m;
	}
}
