/*
 * Drives the pirate world through simulated taps and drags to check how items, padlocks, passages
 * and hints behave together. Each test builds its scene with Piratas, usually through Regra, which
 * fills the shared fields cad, pt, errado and certo, or by adding objects in its own callback. The
 * tests then move items with Leva (a real drag) or Poe (a direct placement) and read the state of
 * the padlock, the passage, the player's balloon and AnalyticsInfos. Helpers such as Tela and
 * Segue are only valid after Piratas has set c, so every test calls it first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// items, padlocks, hints; world 4 (Piratas) made the current one in `extra` before the start.
public class ItemTests
{
	/// <summary>
	/// Shared per-test state: Piratas sets c, while the padlock helpers and Regra set cad, pt and
	/// the two items that later steps assert on.
	/// </summary>
	Cena c; CadeadoClass cad; PassagemTrigger pt; ChaveClass errado, certo;

	void Piratas(Action<Cena> mais = null)
	{
		// The setup callback runs inside Monta, so the world switch and any extra objects exist
		// before the first frame; mais is optional and skipped when null.
		c = Cena.Monta(null, x => { x.gm.worldNow = WORLD.Piratas; x.hub.SetActive(false); x.mundo.SetActive(true); mais?.Invoke(x); });
		// Lets the scene run for a while before any input, so the tests start from a settled
		// scene.
		Host.Run(2.5f);
	}
	Vector2 Tela(Vector3 w) => c.gm.cam.WorldToScreenPoint(w);
	/// <summary>
	/// Both ends are projected through the game camera, so the drag starts on the item's drawn
	/// position; the 3 s run gives the drop time to resolve, including any return walk to Timo.
	/// </summary>
	void Leva(GameObject it, Vector3 para) { Program.Drag(Tela(it.transform.position), Tela(para)); Host.Run(3); }
	/// <summary>
	/// Sets the item's position straight onto the padlock with no drag, so the padlock reacts to
	/// the overlap alone; 2 s lets that reaction finish.
	/// </summary>
	static void Poe(ChaveClass it, CadeadoClass k) { it.transform.position = k.transform.position; Host.Run(2); }
	Vector3 Cad => c.cadeado.transform.position;
	static bool Caixa(Component k) => k.GetComponent<BoxCollider2D>().enabled;
	static void Ok() => Assert.Empty(Host.Errors);
	static BalaoTip Balao(GameObject p) => p.GetComponent<PlayerController>().balaoTip;
	AnalyticsInfos Contas => c.mundo.GetComponent<AnalyticsInfos>();
	/// <summary>
	/// True only when the click handler's current UI object is a MoveObjectsUI that holds this
	/// exact item in SeguindoPlayer state, which is the tests' test for an item that went back to
	/// follow Timo.
	/// </summary>
	bool Segue(GameObject it) => c.gm.evntClick.currentObjectUI is MoveObjectsUI ui && ui.clickedGO == it && ui.status == itemStatus.SeguindoPlayer;

	static GameObject Item(Cena x, string nome, Vector3 pos)
	{
		// Parents the item under the world, not the hub, so it belongs to the pirate world made
		// current in Piratas.
		var it = Cena.Sprite(nome, x.mundo, pos, "dynamic", Cena.Toque);
		Cena.Box(it, 0.8f, 0.8f, false);
		var cc = it.AddComponent<ChaveClass>();
		// objAtivo starts true so the item can be picked at once;
		// AnItemFarByPathLightsUpOnlyWhenTimoComesNear sets it false to test activation.
		cc.worldNow = WORLD.Piratas; cc.objAtivo = true;
		it.AddComponent<ChavePosition>();
		return it;
	}
	// a padlock (child 0: its own block) holding a passage whose block moves up
	static CadeadoClass Cadeado(Cena x, string nome, Vector3 pos, out PassagemTrigger p)
	{
		var go = Cena.Sprite(nome, x.mundo, pos, "cadeado", Cena.Toque);
		Cena.Box(go, 1, 1, true);
		Cena.Muro(go, pos, 0.6f, 0.6f, Cena.Base);
		var k = go.AddComponent<CadeadoClass>();
		k.anim = go.AddComponent<Animator>();
		// The passage sits 10 units below the padlock, away from the play area, so only the
		// padlock's unlock list can trigger it.
		var pas = Cena.Obj("Passagem" + nome, x.mundo, pos + new Vector3(0, -10, 0));
		p = pas.AddComponent<PassagemTrigger>();
		Cena.Set(p, "blockPassage", Cena.Muro(pas, pas.transform.position, 1, 1));
		// The target 2 units up is where the passage block must end up when Timo gets through, as
		// ATimedPassageClosesByItselfUnlessTimoGetsThrough checks with localPosition.y 2.
		Cena.Set(p, "moveBlockTo", Cena.Obj("Para", pas, pas.transform.position + Vector3.up * 2).transform);
		// Adding the passage to unlock is what makes a correct item in this padlock activate pt.
		k.unlock.Add(pas);
		return k;
	}
	// padlock "Bau" at (-1,-1), items "Errado" and "Certo"
	void Regra(Action<CadeadoClass, ChaveClass> ajusta) => Piratas(x =>
	{
		cad = Cadeado(x, "Bau", new Vector3(-1, -1, 0), out pt);
		errado = Item(x, "Errado", new Vector3(1, -2, 0)).GetComponent<ChaveClass>();
		certo = Item(x, "Certo", new Vector3(1, 1, 0)).GetComponent<ChaveClass>();
		// ajusta runs after both items exist, so rules set on the padlock can be matched against
		// certo while errado keeps its defaults and stays the wrong item.
		ajusta(cad, certo);
	});
	static Tips Dica(GameObject cadeado, int cliques)
	{
		var t = cadeado.AddComponent<Tips>();
		// limitClick is how many taps the hint needs, and Tips gets a sprite so the balloon has an
		// image to compare against.
		t.actvDica = true; t.limitClick = cliques; t.imagemDica = new Sprite();
		// Two animation frames, so a test can see the balloon advance to frame 1;
		// AWrongItemGoesBackWithAOneFrameHintInAWorldWithNoAnalytics removes the second one.
		t.imgsDicasAnim = new List<Sprite> { new Sprite(), new Sprite() };
		return t;
	}

	[Fact]
	public void ATapPicksAnItemUpAndADragFromBesideTimoPutsItDown()
	{
		Piratas();
		Program.Tap(Tela(c.item.transform.position));
		var ui = c.gm.evntClick.currentObjectUI;
		// A tap alone picks the item up: it becomes the following UI object with its shadow shown.
		Assert.True(Segue(c.item) && ui.uiShadowGO.activeSelf);
		// The world sprite is hidden while its UI copy is carried.
		Assert.False(c.item.GetComponent<SpriteRenderer>().enabled);
		Host.Run(4);
		// After 4 s the carried copy has walked to within 2.2 units of Timo.
		Assert.True(Vector2.Distance(ui.transform.position, c.timo.transform.position) < 2.2f);
		Host.touches = new List<Touch> { new Touch { position = Tela(ui.transform.position) } }; // pressed, then gone with no end
		// One frame with the touch, then a frame with none, which must not throw even though no
		// end phase ever came.
		Host.Frame(); Host.touches.Clear(); Host.Run(1);
		Ok();
		Leva(ui.gameObject, new Vector3(2.5f, -2.5f, 0)); // onto a wall: back beside Timo
		Assert.True(Segue(c.item) && !c.item.GetComponent<SpriteRenderer>().enabled);
		Host.Run(2);
		Leva(ui.gameObject, Cad); // onto the padlock: the passage opens
		// Dropping the carried copy onto the padlock both fills it and activates the scene's
		// passage.
		Assert.True(c.cadeado.GetComponent<CadeadoClass>().hasPlacedObject && c.passagem.GetComponent<PassagemTrigger>().actvated);
		Ok();
	}

	[Fact]
	public void ADragDropsAnItemWhereLetGoUnlessTheSpotIsBlocked()
	{
		Piratas();
		Leva(c.item, new Vector3(-1, -2, 0));
		// A free spot keeps the exact drop point, here (-1, -2).
		Assert.Equal(new Vector2(-1, -2), (Vector2)c.item.transform.position);
		// The dropped item is drawn again and its collider is back on.
		Assert.True(c.item.GetComponent<SpriteRenderer>().enabled && Caixa(c.item.transform));
		Leva(c.item, new Vector3(2.5f, -2.5f, 0)); // a wall
		Host.Run(1);
		// A drop on the wall leaves the item at its last valid spot (-1, -2) instead of inside the
		// wall.
		Assert.Equal(new Vector2(-1, -2), (Vector2)c.item.transform.position);
		Ok();
	}

	[Fact]
	public void AnItemFarByPathLightsUpOnlyWhenTimoComesNear()
	{
		ChaveClass longe = null;
		// An inactive item with minDistPlayer 3 and a Seeker is judged by path distance to Timo,
		// so it starts with its collider off.
		Piratas(x => { longe = Item(x, "Longe", new Vector3(0, -2, 0)).GetComponent<ChaveClass>(); longe.objAtivo = false; longe.minDistPlayer = 3; longe.gameObject.AddComponent<Pathfinding.Seeker>(); });
		var box = longe.GetComponent<BoxCollider2D>();
		Assert.False(longe.objAtivo || box.enabled);
		Program.Tap(Tela(new Vector3(-2, -1, 0)));
		Host.Run(3);
		// Once Timo walks close, the item activates: collider on, an explosion particle child
		// spawned and the outline shader value above 0.5.
		Assert.True(longe.objAtivo && box.enabled && longe.transform.Find("ParticleSystemExplode(Clone)") && longe.spriteMaterial.GetFloat("_Outline") > 0.5f);
		Ok();
	}

	[Fact]
	public void ATappedTimedPadlockOpensItsPassageUntilTheClockFills()
	{
		Image relogio = null;
		Piratas(x =>
		{
			cad = Cadeado(x, "Relogio", new Vector3(-4, -1, 0), out pt);
			// Only x.item is the perfect object, so the drag below fills the padlock without yet
			// opening the passage.
			cad.perfectObject = x.item;
			Cena.Set(cad, "blockAgain", true);
			Cena.Obj("Dica", cad.gameObject, cad.transform.position).AddComponent<BalaoTip>().enabled = false;
			var ck = cad.gameObject.AddComponent<CadeadoClickerTime>();
			// The clicker starts disabled with a 3 s timer; filling the padlock is what enables
			// it.
			ck.timerMax = 3; ck.enabled = false;
			relogio = Cena.UI("Relogio", x.canvas, Vector2.zero, new Vector2(100, 100)).GetComponent<Image>();
			relogio.gameObject.SetActive(false);
			// The clock image is wired through private fields, so the test can read its
			// fillAmount.
			Cena.Set(ck, "timerClock", relogio.gameObject); Cena.Set(ck, "imgClock", relogio);
		});
		Leva(c.item, cad.transform.position);
		// The clicker is now enabled, but the passage waits for a tap.
		Assert.True(cad.hasPlacedObject && cad.GetComponent<CadeadoClickerTime>().enabled && !pt.actvated);
		Program.Tap(Tela(cad.transform.position));
		Host.Run(1.5f);
		// At 1.5 s of a 3 s timer the fill is near 0.5, so the 0.3 to 0.7 window allows for frame
		// steps.
		Assert.True(pt.actvated && relogio.gameObject.activeSelf && relogio.fillAmount > 0.3f && relogio.fillAmount < 0.7f);
		Host.Run(2.5f);
		// After 4 s in all, past the 3 s timer, blockAgain closes the passage and the clock is
		// hidden.
		Assert.False(pt.actvated || relogio.gameObject.activeSelf);
		Ok();
	}

	[Fact]
	public void ADoublePadlockOpensOnlyWhenBothHoldAnItem()
	{
		GameObject pedra = null;
		Piratas(x =>
		{
			cad = Cadeado(x, "B", new Vector3(1, -1, 0), out _);
			cad.perfectObject = pedra = Item(x, "Pedra", new Vector3(-2, -3, 0));
			// Both padlocks point at the scene's passage, and the DoubleCadeadoTrigger lists both,
			// so one filled padlock alone must not open it.
			cad.unlock = new List<GameObject> { x.passagem };
			x.passagem.AddComponent<DoubleCadeadoTrigger>().cadeadoClasses = new List<CadeadoClass> { x.cadeado.GetComponent<CadeadoClass>(), cad };
		});
		pt = c.passagem.GetComponent<PassagemTrigger>();
		Leva(c.item, Cad);
		Assert.True(c.cadeado.GetComponent<CadeadoClass>().hasPlacedObject && !pt.actvated);
		Leva(pedra, cad.transform.position);
		Assert.True(cad.hasPlacedObject && pt.actvated);
		Ok();
	}

	// the example's passage opens for a while (timer 2); a trigger past its block keeps it open once Timo gets there
	[Theory]
	[InlineData(true, false, true, 1)]
	[InlineData(true, false, false, 0)]
	[InlineData(false, false, false, 0)]
	[InlineData(false, true, false, 1)]
	public void ATimedPassageClosesByItselfUnlessTimoGetsThrough(bool instantly, bool trap, bool passa, int salvo)
	{
		Piratas(x =>
		{
			var p = x.passagem.GetComponent<PassagemTrigger>();
			// timer 2 is how long the passage stays open; closeInstantly and trap come from the
			// test row.
			p.timeToPass = true; p.closeInstantly = instantly; p.timer = 2;
			Cena.Set(p, "trap", trap);
			// A trigger offset one unit to the right of the passage, past its block, where Timo
			// arrives only by going through.
			Cena.Box(x.passagem, 1, 2, true).offset = new Vector2(1, 0);
		});
		var bloco = c.passagem.transform.GetChild(0);
		// Moves Timo near the passage first, so a later tap can take him through while it is open.
		Program.Tap(Tela(new Vector3(1, 0, 0)));
		Leva(c.item, Cad);
		// The block is moving up toward its 2-unit target before time runs out.
		Assert.True(bloco.localPosition.y > 1);
		if (passa) Program.Tap(Tela(new Vector3(4, 0, 0)));
		Host.Run(4);
		// Rows: (instantly, passes) ends with Timo through and the block's collider off; the rows
		// without passing end with Timo short of x 3.5.
		Assert.Equal(passa, !Caixa(bloco) && c.timo.transform.position.x > 3.5f);
		// A pass leaves the block at its raised 2; otherwise it has dropped back to 0.
		Assert.Equal(passa ? 2f : 0f, bloco.localPosition.y, 2);
		// The "Passagem" pref is 1 for the passing row and for the trap row, and 0 for the two
		// rows where the passage closed on its own.
		Assert.Equal(salvo, AppPrefs.GetInt("Passagem"));
		Ok();
	}

	[Fact]
	public void APadlockTappedLimitClickTimesShowsItsHintToTimoAndOnlyTimoToClarice()
	{
		Tips tips = null; GameObject longe = null;
		Piratas(x =>
		{
			// limitClick 2: the first tap on the padlock shows nothing and the second shows the
			// hint.
			tips = Dica(x.cadeado, 2);
			longe = Item(x, "Longe", new Vector3(4, -2, 0));
			var cc = longe.GetComponent<ChaveClass>();
			// An inactive item with giveTip set, far from Timo, so tapping it shows the "can't
			// catch" balloon instead of picking it up.
			cc.objAtivo = false; cc.giveTip = true; cc.minDistPlayer = 2;
			longe.AddComponent<Pathfinding.Seeker>();
		});
		var balao = Balao(c.timo); var click = c.gm.evntClick;
		Program.Tap(Tela(Cad));
		Assert.False(balao.enabled);
		Program.Tap(Tela(Cad));
		Assert.True(balao.enabled && balao.balao.activeSelf && balao.img == tips.imagemDica);
		Host.Run(0.2f);
		// After 0.2 s the balloon has advanced to the second animation frame.
		Assert.Same(tips.imgsDicasAnim[1], balao.spriteImg.sprite);
		Host.Run(3);
		Assert.False(balao.enabled || balao.balao.activeSelf);
		Program.Tap(Tela(longe.transform.position));
		// The far item gives the cantCatchItem image and nothing becomes the current carried
		// object.
		Assert.True(balao.enabled && balao.img == click.cantCatchItem && click.currentObjectUI == null);
		Host.Run(3.5f);
		// The Clarice button's anchored position is offset from screen point (960, 540) to get the
		// point to tap.
		Program.Tap(new Vector2(960, 540) + c.btClarice.GetComponent<RectTransform>().anchoredPosition);
		Host.Run(1.5f);
		Program.Tap(Tela(Cad)); Program.Tap(Tela(Cad));
		balao = Balao(c.clarice);
		// With Clarice active, the same two taps on the padlock give her the onlyTimo balloon
		// instead of the hint.
		Assert.True(c.gm.activatedPlayer == c.clarice && balao.enabled && balao.img == click.onlyTimo);
		Ok();
	}

	[Theory]
	[InlineData("type")]
	[InlineData("peso")]
	[InlineData("cor")]
	[InlineData("formato")]
	public void EachAcceptListTakesItsItemsAndSendsAWrongOneBackToTimo(string lista)
	{
		Regra((k, i) =>
		{
			Dica(k.gameObject, 1);
			// Reflection pairs a field on the item with a list on the padlock by name, e.g. "peso"
			// gives pesoObject and pesoAccepted; enum value 2 is put in both, so certo matches and
			// errado keeps its default.
			var f = typeof(ChaveClass).GetField(lista + "Object");
			var v = Enum.ToObject(f.FieldType, 2);
			((System.Collections.IList)typeof(CadeadoClass).GetField(lista + "Accepted").GetValue(k)).Add(v);
			f.SetValue(i, v);
		});
		Poe(errado, cad);
		Assert.False(cad.hasPlacedObject || pt.actvated);
		// A wrong item counts one incorrect padlock, goes back to follow Timo and shows the hint
		// from the one-click Tips.
		Assert.True(Contas.cadeadosIncorretos == 1 && Segue(errado.gameObject) && Balao(c.timo).enabled);
		Poe(certo, cad);
		Assert.True(pt.actvated && Contas.cadeadosCorretos == 1);
		// A correct item snaps to the padlock's position.
		Assert.Equal((Vector2)cad.transform.position, (Vector2)certo.transform.position);
	}

	[Fact]
	public void AWrongItemGoesBackWithAOneFrameHintInAWorldWithNoAnalytics()
	{
		// The hint keeps one frame, needCut is set while certo has no cut, and the world's
		// AnalyticsInfos is destroyed, so the rejection path must run without analytics or a
		// second frame.
		Regra((k, i) => { Dica(k.gameObject, 1).imgsDicasAnim.RemoveAt(1); Cena.Set(k, "needCut", true); UnityEngine.Object.Destroy(k.transform.parent.GetComponent<AnalyticsInfos>()); });
		Poe(errado, cad);
		Assert.True(Segue(errado.gameObject) && Balao(c.timo).enabled && !pt.actvated);
		Ok();
	}

	[Theory]
	[InlineData("needFire", "fire")]
	[InlineData("needWater", "fullWater")]
	[InlineData("needCut", "cut")]
	public void EachConditionTakesAToolThatGoesBackToTimo(string condicao, string campo)
	{
		Regra((k, i) =>
		{
			// The condition is set by name on the padlock, and the matching tool flag by name on
			// certo only.
			Cena.Set(k, condicao, true);
			typeof(ChaveClass).GetField(campo).SetValue(i, true);
		});
		Poe(errado, cad);
		Assert.True(Contas.cadeadosIncorretos == 1 && !pt.actvated);
		Poe(certo, cad);
		// A tool that met the condition opens the passage, then returns to follow Timo while the
		// padlock disables itself.
		Assert.True(pt.actvated && Contas.cadeadosCorretos == 1 && Segue(certo.gameObject) && !cad.enabled);
		// Fire stays on the item only in the fire row, and fullWater is off in every row: with
		// water the placement empties it.
		Assert.Equal(campo == "fire", certo.fire);
		Assert.False(certo.fullWater);
	}

	[Fact]
	public void APassiveItemCarriedByTimoOpensItsPadlockWhenHeComes()
	{
		// needPassive makes the padlock wait for Timo himself carrying the passive item, not for a
		// drop.
		Regra((k, i) => { Cena.Set(k, "needPassive", true); i.isPassive = true; });
		Program.Tap(Tela(certo.transform.position));
		// Tapping a passive item attaches it to Timo as passiveGO instead of carrying a UI copy.
		Assert.Same(certo.gameObject, c.timo.GetComponent<PlayerController>().passiveGO);
		Host.Run(2);
		Program.Tap(Tela(cad.transform.position));
		Host.Run(3);
		// Walking Timo to the padlock opens the passage and disables the padlock's child 0 block.
		Assert.True(pt.actvated && !cad.transform.GetChild(0).gameObject.activeSelf);
	}

	[Theory]
	[InlineData("applyFire", "Fogo")]
	[InlineData("applyWater", "Agua")]
	public void ApplyFireOrWaterChangesTheItemPutIn(string aplica, string filho)
	{
		// An inactive child named "Fogo" or "Agua" is added to certo for the padlock to use.
		Regra((k, i) => { Cena.Set(k, aplica, true); Cena.Obj(filho, i.gameObject, i.transform.position).SetActive(false); });
		Poe(certo, cad);
		Assert.True(pt.actvated);
		// Fire turns the item passive and into the Fogo type; water fills it and shows its water
		// object.
		if (filho == "Fogo") Assert.True(certo.fire && certo.isPassive && certo.typeObject == InfosItem.TypeObj.Fogo);
		else Assert.True(certo.fullWater && certo.waterObject.activeSelf);
		// The change is saved under the item name and the lowercased child name, e.g.
		// "Certo_fogo_".
		Assert.Equal(1, AppPrefs.GetInt("Certo_" + filho.ToLower() + "_"));
	}

	[Fact]
	public void TakingTheItemOutAgainClosesThePadlock()
	{
		// repeat lets the item be taken back out, and blockAgain closes the passage when it is.
		Regra((k, i) => { Cena.Set(k, "repeat", true); Cena.Set(k, "blockAgain", true); });
		Poe(certo, cad);
		Assert.True(pt.actvated && cad.hasPlacedObject);
		Program.Tap(Tela(certo.transform.position));
		Host.Run(2);
		// Taking the item out empties the padlock, closes the passage and sets the animator's
		// "desativa".
		Assert.True(Segue(certo.gameObject) && !cad.hasPlacedObject && !pt.actvated && cad.anim.GetBool("desativa"));
		Assert.True(cad.transform.GetChild(0).gameObject.activeSelf);
		// The padlock's saved status under "Bau_statusCadeado_" goes back to 0.
		Assert.Equal(0, AppPrefs.GetInt("Bau_statusCadeado_"));
		Ok();
	}

	[Fact]
	public void CarryingTheSwordIntoThePadlockUnlocksWhatItHolds()
	{
		GameObject moeda = null, npc = null; MoveMask mascara = null; SpriteRenderer area = null; CadeadoClass outro = null;
		Piratas(x =>
		{
			cad = x.cadeado.GetComponent<CadeadoClass>();
			// directPlayer is set on the scene's padlock, whose unlock list gets four more targets
			// below.
			Cena.Set(cad, "directPlayer", true);
			moeda = Item(x, "Moeda", new Vector3(-4, 2, 0));
			mascara = Cena.Obj("Mascara", x.mundo, Vector3.zero).AddComponent<MoveMask>();
			mascara.scaleFinal = new Vector3(3, 3, 1);
			area = Cena.Sprite("Area", x.mundo, new Vector3(-3, 3, 0)).GetComponent<SpriteRenderer>();
			area.gameObject.AddComponent<BlockAreaTrigger>().sr = new List<SpriteRenderer> { area };
			// The area's collider starts off, so the checks below can see it turned on.
			Cena.Box(area.gameObject, 1, 1, true).enabled = false;
			outro = Cadeado(x, "Outro", new Vector3(-1, -1, 0), out _);
			cad.npc = npc = Cena.Obj("Npc", x.mundo, Vector3.zero);
			npc.SetActive(false);
			cad.npcDirection = npc.transform;
			// Coin, mask, area and another padlock are all unlocked by the same placement, each
			// checked after Timo gets through.
			cad.unlock.AddRange(new[] { moeda, mascara.gameObject, area.gameObject, outro.gameObject });
		});
		// Before unlocking, the coin's ChaveClass is disabled and the other padlock's box is off.
		Assert.False(moeda.GetComponent<ChaveClass>().enabled || Caixa(outro));
		Leva(c.item, Cad);
		Assert.True(cad.hasPlacedObject && !c.cadeado.transform.GetChild(0).gameObject.activeSelf);
		Assert.Equal((Vector2)Cad, (Vector2)c.item.transform.position);
		Assert.True(c.passagem.GetComponent<PassagemTrigger>().actvated && Contas.cadeadosCorretos == 1);
		Program.Tap(Tela(new Vector3(4, 0, 0)));
		Host.Run(5);
		// Timo has gone through the open passage past x 3.5.
		Assert.True(c.timo.transform.position.x > 3.5f);
		// The unlocked coin is enabled and already follows Timo.
		Assert.True(moeda.GetComponent<ChaveClass>().enabled && Segue(moeda));
		// The mask has grown to its scaleFinal of 3.
		Assert.Equal(3f, mascara.transform.localScale.x, 2);
		Assert.Equal(0.8f, area.color.a, 2);
		// The area ends with its collider on, tagged ground, the other padlock's box on and the
		// NPC active.
		Assert.True(Caixa(area) && area.tag == "ground" && Caixa(outro) && npc.activeSelf);
		Ok();
	}
}
