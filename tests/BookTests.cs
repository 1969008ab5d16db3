using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BookTests : IDisposable
{
	/// <summary>
	/// xUnit builds a fresh instance per test and disposes it afterwards, so a test that sets the
	/// store to paid cannot leak that into the next test.
	/// </summary>
	public void Dispose() => InAppHandler.SetPaidForTests(false); // books 0-2 need the full game: a test pays for it itself

	/// <summary>
	/// The world point goes through the game camera's WorldToScreenPoint. For example, with a
	/// camera of orthographic size 5 on the default 1920x1080 screen, one world unit is 108 pixels,
	/// so a point one unit right of the camera taps at x 1068.
	/// </summary>
	static void Tap(Cena c, Vector3 w) => Program.Tap(c.gm.cam.WorldToScreenPoint(w));

	// a game whose saved progress says: book 4 open (its passage to book 3 too), `chaves` keys wanted, `pegas` caught
	static Cena Salvo(int chaves, int pegas = 0, Action<Cena> extra = null)
	{
		// The prefs are written inside the callback handed to Cena.Monta, and extra runs after
		// them with the same scene object, so a test can add its own objects there.
		var c = Cena.Monta(null, k =>
		{
			PlayerPrefs.SetInt("_livro_4", 1); PlayerPrefs.SetInt("_livro_3", 0);
			PlayerPrefs.SetInt("_qntUIChv_", chaves); PlayerPrefs.SetInt("_uiCntChvs_", pegas);
			extra?.Invoke(k);
		});
		Host.Run(2.5f);
		return c;
	}

	/// <summary>
	/// The key starts at y -2 with its trigger collider off. The first test checks that once Salvo
	/// returns, it stands on its Pouso at y 0 with the collider on.
	/// </summary>
	static GameObject Chave(Cena k, float x)
	{
		var ch = Cena.Sprite("Chave" + x, k.hub, new Vector3(x, -2, 0));
		Cena.Box(ch, 0.6f, 0.6f, true).enabled = false;
		ch.AddComponent<ChaveLivro>().nextPos = Cena.Obj("Pouso", k.hub, new Vector3(x, 0, 0)).transform;
		return ch;
	}

	/// <summary>
	/// Slot i is grandchild i of the key panel's first child. Its colour is compared with catched
	/// or notCatched, and the number of those children is the number of slots shown.
	/// </summary>
	static Image Chavinha(Cena c, int i) => c.chavesUI.transform.GetChild(0).GetChild(i).GetComponent<Image>();

	[Fact]
	public void WalkingIntoAKeyCatchesItAndLightsTheBackpack()
	{
		GameObject chave = null;
		var c = Salvo(1, 0, k => chave = Chave(k, -2));
		Assert.Equal(0, chave.transform.position.y, 2);
		Assert.True(chave.GetComponent<BoxCollider2D>().enabled);
		// Tapping the key's resting spot sends Timo onto it. The panel sits at y -600 while shown,
		// and the catch is reflected in both the scene and the slot colour.
		Tap(c, new Vector3(-2, 0, 0)); Host.Run(1.5f);
		Assert.False(chave.activeSelf);
		Assert.Contains(chave, c.gm.chavesColetadas);
		Assert.Equal(-600, c.chavesUI.GetComponent<RectTransform>().anchoredPosition.y, 0);
		Assert.Equal(c.chavesUI.catched, Chavinha(c, 0).color);
		Assert.True(c.gm.boundCamera.focusing);
		Host.Run(1.5f); // the full set lights the backpack's star
		Assert.True(c.ui.livroNovo.activeSelf);
		Assert.True(c.ui.btHub.GetComponent<UiWorldButton>().newUnlocked.activeSelf);
		Host.Run(3);
		// The panel moves back to y 600 once it has been shown long enough, and the count of
		// caught keys has been saved as 1.
		Assert.Equal(600, c.chavesUI.GetComponent<RectTransform>().anchoredPosition.y, 0);
		Assert.Equal(1, PlayerPrefs.GetInt("_uiCntChvs_"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void KeysBeyondTheWantedCountStayInTheWorld()
	{
		GameObject a = null, b = null;
		var c = Salvo(1, 0, k => { a = Chave(k, -3); b = Chave(k, -1); });
		// Only one key is wanted, so of the two keys along the walk only one is caught and the
		// other stays active.
		Tap(c, new Vector3(0, 0, 0)); Host.Run(5);
		Assert.False(a.activeSelf);
		Assert.True(b.activeSelf);
		Assert.Single(c.gm.chavesColetadas);
		bool? usou = null;
		// Asking to spend 2 keys when one is held, or a negative count, must both answer false.
		ChavesCountUI.UsaChave(2, ok => usou = ok, c.livrosHub[3].gameObject);
		Assert.False(usou);
		ChavesCountUI.UsaChave(-1, ok => usou = ok, c.livrosHub[3].gameObject);
		Assert.False(usou);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TappingABookWithTheKeysFliesThemAndUnlocksIt()
	{
		// One key is wanted and one is already saved as caught, so slot 0 starts lit. The first
		// tap walks to book 3 and the second taps it.
		var c = Salvo(1, 1);
		InAppHandler.SetPaidForTests(true);
		Assert.Equal(c.chavesUI.catched, Chavinha(c, 0).color);
		Tap(c, new Vector3(2, 2, 0)); Host.Run(3);
		Tap(c, new Vector3(2, 3, 0)); Host.Run(1.5f);
		// The spent key turns its slot back to notCatched. The assertions after the longer run
		// check the unlock: the book is saved open, three key slots are shown, and the colliders
		// of books 1 and 2 are now on.
		Assert.Equal(c.chavesUI.notCatched, Chavinha(c, 0).color);
		Host.Run(12);
		Assert.True(c.gm.livrosAtivos[3]);
		Assert.Equal(1, PlayerPrefs.GetInt("_livro_3"));
		Assert.Equal(3, ChavesCountUI.qntUiChave);
		Assert.Equal(3, c.chavesUI.transform.GetChild(0).childCount);
		Assert.True(c.livros[3].GetComponent<UiWorldButton>().newUnlocked.activeSelf);
		Assert.True(c.livrosHub[2].GetComponent<BoxCollider2D>().enabled && c.livrosHub[1].GetComponent<BoxCollider2D>().enabled);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ABookWithTooFewKeysOrUnboughtStaysLocked()
	{
		// Book 3 is marked as needing a purchase. The first try is paid but has no key caught, so
		// it must stay locked while the key panel shows.
		var c = Salvo(1, extra: k => Cena.Set(k.livrosHub[3], "needBuy", true));
		InAppHandler.SetPaidForTests(true);
		Tap(c, new Vector3(2, 2, 0)); Host.Run(3);
		Tap(c, new Vector3(2, 3, 0)); Host.Run(1);
		Assert.False(c.gm.livrosAtivos[3]);
		Assert.Equal(-600, c.chavesUI.GetComponent<RectTransform>().anchoredPosition.y, 0);
		Host.Run(4);
		// With no keys caught and the store unpaid, tapping the book opens the purchase panel,
		// showing the second purchase page and not the first.
		InAppHandler.SetPaidForTests(false);
		Tap(c, new Vector3(2, 3, 0)); Host.Run(1);
		Assert.False(c.gm.livrosAtivos[3]);
		Assert.Equal(PainelStatus.Compra, c.ui.painelStatus);
		Assert.True(c.ui.pnCompras[1].transform.parent.gameObject.activeSelf);
		Assert.True(c.ui.pnCompras[1].activeSelf && !c.ui.pnCompras[0].activeSelf);
		Assert.Empty(Host.Errors);
	}

	// books 1 and 2 in either order: the one unlocked second takes the other's place in the list, each gets its mark
	[Theory]
	[InlineData(1, 2, "LivroDetetive")]
	[InlineData(2, 1, "LivroDinossauro")]
	public void UnlockingBooksOneAndTwoSwapsTheirPlaces(int primeiro, int segundo, string noMeio)
	{
		var c = Salvo(3);
		// Unlock(true) is called directly, so no keys are flown. The count of wanted keys must
		// still read 3 after the first unlock.
		Tap(c, new Vector3(0, 2, 0)); Host.Run(3); // into the books' area: they work
		c.livrosHub[primeiro].Unlock(true);
		Assert.Equal(3, ChavesCountUI.qntUiChave);
		c.livrosHub[segundo].Unlock(true);
		Assert.Equal(noMeio, c.ui.pnWorldLivros.transform.GetChild(1).name);
		Assert.True(c.livros[1].GetComponent<UiWorldButton>().newUnlocked.activeSelf && c.livros[2].GetComponent<UiWorldButton>().newUnlocked.activeSelf);
		Assert.True(c.gm.livrosAtivos[1] && c.gm.livrosAtivos[2]);
		// The default of -1 makes this check that book 0's flag was actually saved as 0, not
		// merely missing.
		Assert.Equal(0, PlayerPrefs.GetInt("_livro_0", -1));
		Host.Run(4);
		Assert.True(c.livrosHub[0].GetComponent<BoxCollider2D>().enabled);
		Assert.Empty(Host.Errors);
	}

	/// <summary>
	/// These are screen pixels on the default 1920x1080 screen, where (0,0) is the bottom-left
	/// corner.
	/// </summary>
	static readonly Vector2 mochila = new Vector2(1820, 100), livroPiratas = new Vector2(1560, 540), livroVan = new Vector2(360, 240);

	/// <summary>
	/// Viaja opens the backpack's list and then taps a book, running the game between the taps so
	/// the list is open when the book is hit.
	/// </summary>
	static void Viaja(Vector2 livro)
	{
		Program.Tap(mochila); Host.Run(1);
		Program.Tap(livro); Host.Run(1.2f);
	}

	[Fact]
	public void ABookOfTheBackpackTakesTimoIntoItsWorld()
	{
		var c = Salvo(1);
		Tap(c, new Vector3(-2, -2, 0)); Host.Run(2);
		Assert.True(Livre(new Vector3(2.5f, 0, 0)));
		Program.Tap(mochila); Host.Run(1);
		Assert.True(c.ui.pnWorldLivros.activeSelf);
		// Locked books are hidden, and the book of the world Timo is in is shown dimmed with its
		// button off.
		for (int i = 0; i < 4; i++) Assert.False(c.livros[i].activeSelf);
		Assert.Equal(Vector3.one, c.livros[4].transform.localScale);
		Assert.Equal(0.4f, c.livros[5].GetComponent<Image>().color.a, 2);
		Assert.False(c.livros[5].GetComponent<Button>().enabled);
		Program.Tap(livroPiratas); Host.Run(0.6f);
		Assert.True(c.gm.cameraFade.spriteFade.color.a > 0.3f);
		Host.Run(0.6f);
		Assert.Equal(WORLD.Piratas, c.gm.worldNow);
		Assert.True(c.mundo.activeSelf && !c.hub.activeSelf);
		Assert.Equal(new Vector2(-5, 0), (Vector2)c.timo.transform.position);
		Assert.Equal("pirataBGM", c.gm.soundController.source.clip.name);
		Host.Run(2);
		Assert.Equal(0, c.gm.cameraFade.spriteFade.color.a, 2);
		Assert.False(Livre(new Vector3(2.5f, 0, 0)));
		Program.Tap(mochila); Host.Run(1); Program.Tap(mochila); Host.Run(1); // the list open and closed again: the hub's
		Program.Tap(Tela(c, c.livros[5].transform.position)); Host.Run(1.2f); // button, enabled but hidden (scale 0), is not hit
		Assert.Equal(WORLD.Piratas, c.gm.worldNow);
		Viaja(livroVan);
		Assert.Equal(WORLD.Van, c.gm.worldNow);
		Host.Run(3);
		Assert.True(c.hub.activeSelf);
		Assert.Equal("vanBGM", c.gm.soundController.source.clip.name);
		var tutorial = c.canvas.transform.Find("PainelTutorial");
		Assert.True(tutorial.gameObject.activeSelf);
		Assert.Equal(LanguageManager.GetWord(0, "txt_game_tutorial"), tutorial.GetChild(0).GetComponent<Text>().text);
		Assert.Empty(Host.Errors);
	}

	// the A* grid: is that point walkable?
	static bool Livre(Vector3 p) => Vector2.Distance(AstarPath.active.GetNearest(p).position, p) < 0.01f;

	// every book's world, entered from the backpack's list, runs with no script error
	[Fact]
	public void EveryBookWorldIsEnteredWithNoScriptError()
	{
		var c = Cena.Monta(null, k => { for (int i = 0; i < 5; i++) PlayerPrefs.SetInt("_livro_" + i, 1); });
		Host.Run(2.5f);
		for (int i = 0; i < 5; i++)
		{
			// Book i is tapped at x 360 + 300·i, so i = 4 taps at 1560, the same point as
			// livroPiratas.
			Viaja(new Vector2(360 + 300 * i, 540)); Host.Run(4);
			Assert.Equal((WORLD)i, c.gm.worldNow);
		}
		Assert.Empty(Host.Errors);
	}

	// the sword dropped on its own world's book (dimmed) falls there; dropped on the hub's book it goes to the hub
	[Fact]
	public void AnItemDroppedOnABookGoesToThatWorld()
	{
		var c = Salvo(1);
		Viaja(livroPiratas); Host.Run(3);
		Program.Tap(mochila); Host.Run(1);
		// A drag that ends on the current world's book drops the item back into that world, and
		// the list then closes.
		Program.Drag(Tela(c, c.item.transform.position), livroPiratas); Host.Run(2);
		Assert.Same(c.mundo.transform, c.item.transform.parent);
		Assert.Equal(WORLD.Piratas, c.item.GetComponent<ChaveClass>().worldNow);
		Assert.False(c.ui.pnWorldLivros.activeSelf);
		// A drag that passes over the backpack opens the list on the way and is released on the
		// Van book. The item's new world and position are checked in both the scene and the prefs.
		Arrasta(Tela(c, c.item.transform.position), mochila, livroVan); Host.Run(2); // over the backpack, the list opens
		Assert.Same(c.hub.transform, c.item.transform.parent);
		Assert.Equal(WORLD.Van, c.item.GetComponent<ChaveClass>().worldNow);
		Assert.Equal(new Vector2(-5, 0), (Vector2)c.item.transform.position);
		Assert.True(c.item.GetComponent<SpriteRenderer>().enabled && c.item.GetComponent<BoxCollider2D>().enabled);
		Assert.Equal(5, PlayerPrefs.GetInt("Espada_world_"));
		Assert.Equal(new Vector3(-5, 0, c.item.transform.localPosition.z), AppPrefs.GetPosition("Espada"));
		Assert.True(c.ui.pnWorldLivros.activeSelf); Program.Tap(livroVan); Host.Run(4.2f); // the list stays open
		Assert.True(c.item.activeInHierarchy);
		Assert.Empty(Host.Errors);
	}

	static Vector2 Tela(Cena c, Vector3 w) => c.gm.cam.WorldToScreenPoint(w);

	// a drag along the points, ten moves between two of them
	static void Arrasta(params Vector2[] p)
	{
		// Each step replaces the whole touch list with a single touch and runs one frame. From
		// mochila to livroVan, the first move lands at (1674, 114).
		void Toque(TouchPhase f, Vector2 pos) { Host.touches = new List<Touch> { new Touch { phase = f, position = pos } }; Host.Frame(); }
		Toque(TouchPhase.Began, p[0]);
		for (int j = 1; j < p.Length; j++)
			for (int i = 1; i <= 10; i++) Toque(TouchPhase.Moved, Vector2.Lerp(p[j - 1], p[j], i / 10f));
		Toque(TouchPhase.Ended, p[p.Length - 1]);
		// The touch list is cleared so that frames run afterwards see no finger down.
		Host.touches = new List<Touch>();
	}

	// an InfosTrigger in the hub: a scene change fades, zooms, shows its black area; a position change only walks Timo there
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AnInfosTriggerTakesTimoToItsNewPosition(bool cena)
	{
		InfosTrigger it = null;
		var c = Cena.Monta(null, k =>
		{
			var go = Cena.Obj("Porta", k.hub, new Vector3(-2, -2, 0));
			Cena.Box(go, 1, 1, true);
			it = go.AddComponent<InfosTrigger>();
			it.changeScene = cena; it.changePosition = !cena; it.cameraZoom = 3;
			it.newPosition = Cena.Obj("Destino", k.hub, new Vector3(3, -2, 0));
			it.blackArea = Cena.Obj("Sombra", k.hub, Vector3.zero);
			it.blackArea.SetActive(false);
			it.changeLayer = new List<GameObject>();
		});
		Host.Run(2.5f);
		Tap(c, new Vector3(-2, -2, 0)); Host.Run(1.5f);
		// Right after the tap the target already stands on the new position, and UI raycasts are
		// off while Timo moves there. Only a scene change fades the screen.
		Assert.Equal(new Vector3(3, -2, 0), c.target.transform.position);
		Assert.False(c.gm.mainCanvasGraphicRaycast.enabled);
		Assert.Equal(cena, c.gm.cameraFade.spriteFade.color.a > 0.2f);
		Host.Run(4);
		Assert.True(Vector2.Distance(c.timo.transform.position, new Vector2(3, -2)) < 0.3f, c.timo.transform.position.ToString());
		Assert.True(c.gm.mainCanvasGraphicRaycast.enabled);
		Assert.False(c.gm.events.changeScene);
		// A scene change leaves the camera at CalcRatioZoom(3), while a position change keeps size
		// 4.
		Assert.Equal(cena ? c.gm.boundCamera.CalcRatioZoom(3) : 4, c.gm.cam.orthographicSize, 3);
		Assert.Equal(cena, it.blackArea.activeSelf);
		Assert.Empty(Host.Errors);
	}

	// the padlock of book 4 also sends a parrot to its spot
	static void Papagaio(Cena k)
	{
		// The parrot starts inactive. The padlock is given it as its npc, along with a perch at
		// (-1, -2), which is what the restart test checks against.
		var npc = Cena.Sprite("Papagaio", k.mundo, new Vector3(-4, 2, 0));
		Cena.Box(npc, 0.6f, 0.6f, true);
		npc.AddComponent<Seeker>();
		npc.AddComponent<AILerp_Modify>().speed = 3;
		npc.AddComponent<AIDestinationSetter>();
		npc.AddComponent<npcController>().anim = npc.AddComponent<Animator>();
		npc.SetActive(false);
		var cad = k.cadeado.GetComponent<CadeadoClass>();
		cad.npc = npc; cad.npcDirection = Cena.Obj("Poleiro", k.mundo, new Vector3(-1, -2, 0)).transform;
	}

	[Fact]
	public void ProgressComesBackAfterARestart()
	{
		// Setting FilePath clears the prefs and reloads them from the file, and every Set rewrites
		// the whole file. That is why building the second scene on the same file reads back
		// everything the first one saved.
		string arquivo = System.IO.Path.GetTempFileName();
		try
		{
			var c = Cena.Monta(arquivo, Papagaio);
			Host.Run(2.5f);
			Tap(c, new Vector3(4, 2, 0)); Host.Run(3);
			Tap(c, new Vector3(4, 3, 0)); Host.Run(12);
			Viaja(livroPiratas); Host.Run(3);
			Program.Drag(new Vector2(555, 270), new Vector2(960, 810)); Host.Run(3);
			Tap(c, new Vector3(5, 0, 0)); Host.Run(5);
			c.gm.soundController.musicToggle.isOn = false;
			c.gm.soundController.sfxToggle.isOn = false;
			var espada = c.item.transform.position;
			var npc = c.mundo.transform.Find("Papagaio");
			var poleiro = npc.localPosition;
			Assert.Equal(-1, poleiro.x, 1);
			int status = c.cadeado.GetComponent<CadeadoClass>().statusResolvido;
			Assert.NotEqual(0, status);
			Assert.Empty(Host.Errors);

			var d = Cena.Monta(arquivo, Papagaio);
			Host.Run(2.5f);
			Assert.True(d.gm.livrosAtivos[4]);
			Assert.False(d.livrosHub[4].gameObject.activeSelf);
			Assert.True(d.livrosHub[3].GetComponent<BoxCollider2D>().enabled);
			Assert.Equal(1, ChavesCountUI.qntUiChave);
			Assert.Equal(d.chavesUI.catched, Chavinha(d, 0).color);
			Assert.False(d.chave.activeSelf);
			Assert.Contains(d.chave, d.gm.chavesColetadas);
			// Both sound toggles come back off, and the effects volume is restored as 0.
			Assert.False(d.gm.soundController.musicToggle.isOn || d.gm.soundController.sfxToggle.isOn);
			Assert.Equal(0, d.gm.soundController.sourceSFXMain.volume);
			Assert.Equal(status, d.cadeado.GetComponent<CadeadoClass>().statusResolvido);
			Assert.Equal(espada, d.item.transform.position);
			Assert.Equal(WORLD.Piratas, d.item.GetComponent<ChaveClass>().worldNow);
			Viaja(livroPiratas); Host.Run(3);
			Assert.Same(d.cadeado.transform, d.item.transform.parent);
			var bloco = d.passagem.transform.GetChild(0);
			// The passage's block is checked at its saved spot with its collider off.
			Assert.True(bloco.position == new Vector3(2.5f, 2, 0) && !bloco.GetComponent<BoxCollider2D>().enabled);
			npc = d.mundo.transform.Find("Papagaio");
			Assert.True(npc.gameObject.activeSelf && npc.localPosition == poleiro);
			Assert.False(d.chave.activeSelf);
			Assert.Empty(Host.Errors);
		}
		finally { PlayerPrefs.FilePath = null; System.IO.File.Delete(arquivo); }
	}
}
