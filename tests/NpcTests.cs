/*
 * Builds NPCs, tilting puzzles and ambience objects in the hub and checks their movement,
 * animation, saving and sound through simulated taps, drags and accelerometer input. Shared fields
 * hold the item, padlock, NPC and balloon of the current scene, filled by helpers like Cadeado,
 * Coelho and Bicho, which each test calls from its setup callback. Tests that pass the temp file f
 * as prefs can restart the scene with Monta to check what was saved, and Dispose clears that file
 * and asserts that no script reported an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Pathfinding;
using UnityEngine;
using Xunit;
using Path = System.IO.Path;

// NPCs, tilting puzzles and the world's ambience, built in the hub as the game's scene would hold them.
public class NpcTests : IDisposable
{
	/// <summary>
	/// Spot is where freed NPCs go and where ambience objects sit; Meio is the padlock cell.
	/// </summary>
	static readonly Vector3 Spot = new Vector3(5, 1, 0), Meio = new Vector3(0, -2, 0);
	GameObject item, npcGO; CadeadoClass cad; npcController npc; BalaoTip balao;
	/// <summary>
	/// Prefs file for tests that restart the scene, deleted in Dispose.
	/// </summary>
	readonly string f = Path.GetTempFileName();

	public void Dispose() { PlayerPrefs.FilePath = null; File.Delete(f); Assert.Empty(Host.Errors); } // every test: no script threw

	static Vector2 Tela(Vector3 w) => GameMaster.Instance.cam.WorldToScreenPoint(w);
	static Cena Monta(Action<Cena> extra, string prefs = null) { var c = Cena.Monta(prefs, extra); Host.Run(2.5f); return c; }
	static void Tap(Vector3 w) => Program.Tap(Tela(w));
	/// <summary>
	/// The acceleration is zeroed after the run so later frames see no tilt.
	/// </summary>
	static void Tilt(float x, float s) { Host.acceleration = new Vector3(x, 0, 0); Host.Run(s); Host.acceleration = Vector3.zero; }
	/// <summary>
	/// The drop target is read when Solta is called, so a padlock moved by tilt is dropped on at
	/// its current spot.
	/// </summary>
	void Solta() => Program.Drag(Tela(item.transform.position), Tela(cad.transform.position));
	bool Andando => npc.anim.GetBool("moving");

	static GameObject Item(Cena c, string name, Vector3 pos)
	{
		var it = Cena.Sprite(name, c.hub, pos, "dynamic", Cena.Toque);
		Cena.Box(it, 0.8f, 0.8f, false);
		var cc = it.AddComponent<ChaveClass>(); cc.worldNow = WORLD.Van; cc.objAtivo = true;
		it.AddComponent<ChavePosition>();
		return it;
	}

	// a padlock that holds `item` (its child 0 blocks its cell, as the scene's padlocks do)
	void Cadeado(Cena c, string itemName)
	{
		// The item starts three cells left of the padlock at Meio.
		item = Item(c, itemName, new Vector3(-3, -2, 0));
		var go = Cena.Sprite("Cadeado8", c.hub, Meio, "cadeado", Cena.Toque);
		Cena.Box(go, 1, 1, true);
		Cena.Muro(go, Meio, 0.6f, 0.6f, Cena.Base);
		cad = go.AddComponent<CadeadoClass>();
		// The item is the padlock's perfect object, so one drop fills it.
		cad.perfectObject = item; cad.anim = go.AddComponent<Animator>();
	}

	// an NPC's drawing with its animator, and its own speech balloon
	static Animator Corpo(GameObject n, out BalaoTip b)
	{
		// The balloon sits one unit above the NPC, its drawing hidden and the component disabled
		// until a hint shows it.
		var bg = Cena.Obj("Balao", n, n.transform.position + Vector3.up);
		b = bg.AddComponent<BalaoTip>(); b.balao = Cena.Sprite("Desenho", bg, bg.transform.position); b.balao.SetActive(false); b.enabled = false;
		return Cena.Sprite("Corpo", n, n.transform.position).AddComponent<Animator>();
	}

	/// <summary>
	/// limitClick 1, so a single tap shows the hint.
	/// </summary>
	static Tips Dica(GameObject on, BalaoTip b) { var t = on.AddComponent<Tips>(); t.balao = b; t.actvDica = true; t.limitClick = 1; t.imagemDica = new Sprite(); return t; }

	// the caged rabbit: the feather opens its padlock and it walks to its spot; tapping the padlock makes it ask for the feather
	void Coelho(Cena c)
	{
		Cadeado(c, "Pena");
		npcGO = Cena.Obj("Coelho", c.hub, new Vector3(3, -2, 0));
		// The rabbit's collider starts off, and its path mover starts disabled and doesn't search
		// on its own.
		Cena.Box(npcGO, 0.6f, 0.6f, true).enabled = false;
		npcGO.AddComponent<Seeker>();
		var l = npcGO.AddComponent<AILerp_Modify>(); l.speed = 2; l.canSearch = false; l.enabled = false;
		npcGO.AddComponent<AIDestinationSetter>();
		npc = npcGO.AddComponent<npcController>();
		npc.anim = Corpo(npcGO, out balao);
		// The rabbit's hint is on its padlock, but it speaks through the rabbit's balloon.
		npc.tips = Dica(cad.gameObject, balao);
		// Filling the padlock is what frees the rabbit toward Spot.
		cad.npc = npcGO; cad.npcDirection = Cena.Obj("PosCoelho", c.hub, Spot).transform;
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void FreedNpcWalksToItsSpotFacingItsWayAndPausesWithTheGame(bool forNPC)
	{
		var c = Monta(x => { Coelho(x); cad.forNPC = forNPC; });
		Solta();
		Host.Run(2);
		Assert.True(Andando);
		Vector2 a = npcGO.transform.position; Host.Frame(); Vector2 d = (Vector2)npcGO.transform.position - a;
		// The direction parameter is the angle of one frame's motion in degrees plus 180, e.g.
		// moving straight right gives 180 and straight up gives 270.
		Assert.Equal(Mathf.Atan2(d.y, d.x) * 180 / Mathf.PI + 180, npc.anim.GetFloat("direction"), 1);
		Program.Tap(Tela(c.btPause.transform.position));
		a = npcGO.transform.position; Host.Run(1);
		// While paused the rabbit doesn't move and its animator speed is 0.
		Assert.Equal(a, (Vector2)npcGO.transform.position);
		Assert.Equal(0, npc.anim.speed);
		Program.Tap(Tela(GameObject.Find("BtFechar").transform.position));
		Host.Run(6);
		Assert.Equal(Spot, npcGO.transform.position);
		Assert.False(Andando);
		// On arrival the rabbit is exactly on Spot, has stopped and has saved Spot under
		// "Coelho_posNPC_".
		Assert.Equal(Spot, AppPrefs.GetPosition("Coelho_posNPC_"));
	}

	// npcController (the caged rabbit, its hint on its padlock) and baseNPC (tapped itself)
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void NpcTalksWhileItsHintShows(bool coelho)
	{
		Animator anim = null; Vector3 toque = Meio;
		Monta(x =>
		{
			if (coelho) { Coelho(x); anim = npc.anim; }
			else { var n = Bicho<baseNPC>(x, "Coruja", new Vector3(3, -2, 0)); anim = n.anim; toque = n.transform.position; }
		});
		// The rabbit's hint is on its padlock at Meio, so that is tapped; the owl is tapped
		// itself.
		Tap(toque);
		Host.Frame();
		// One frame later the balloon is up and the NPC's talk flag is set.
		Assert.True(balao.enabled && anim.GetBool("talk"));
		Host.Run(3.5f);
		// Both end when the hint ends, within 3.5 s.
		Assert.False(balao.enabled || anim.GetBool("talk"));
	}

	[Fact]
	public void UnreachableSpotWaitsUntilAPathOpens()
	{
		var muros = new List<GameObject>();
		Monta(x =>
		{
			Coelho(x);
			// Four walls, each a unit from Spot, boxed around it, so no path reaches it.
			foreach (var m in new[] { (0f, 1f, 2.8f, .8f), (0f, -1f, 2.8f, .8f), (-1f, 0f, .8f, 2.8f), (1f, 0f, .8f, 2.8f) })
				muros.Add(Cena.Muro(x.hub, Spot + new Vector3(m.Item1, m.Item2), m.Item3, m.Item4));
		});
		Solta();
		Host.Run(4);
		// With Spot unreachable the rabbit stays at its start and isn't walking.
		Assert.Equal(new Vector3(3, -2, 0), npcGO.transform.position);
		Assert.False(Andando);
		muros[1].SetActive(false);
		// Removing the lower wall and rescanning the graph opens a path, which the rabbit then
		// takes.
		AstarPath.active.Scan();
		Host.Run(6);
		Assert.Equal(Spot, npcGO.transform.position);
	}

	[Fact]
	public void SavedSpotIsRestored()
	{
		Monta(Coelho, f);
		Solta();
		Host.Run(8);
		// A second start from the same prefs puts the rabbit straight on Spot, with the padlock
		// still filled and no walk.
		Monta(Coelho, f);
		Assert.Equal(Spot, npcGO.transform.position);
		Assert.True(cad.hasPlacedObject);
		Assert.False(Andando);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void KnightFliesAwayToHisSpotAndStaysThere(bool forNPC)
	{
		cavaleiroNPC cav = null;
		Action<Cena> cena = x =>
		{
			Cadeado(x, "Espada8");
			var k = Cena.Obj("Cavaleiro", x.hub, new Vector3(2, -2, 0));
			Cena.Box(k, 1, 1, false).enabled = false;
			cav = k.AddComponent<cavaleiroNPC>(); cav.speed = 4; cav.anim = Corpo(k, out _);
			cad.npc = k; cad.forNPC = forNPC; cad.npcDirection = Cena.Obj("PosCavaleiro", x.hub, new Vector3(6, 3, 0)).transform;
		};
		Monta(cena, f);
		Solta();
		Host.Run(2);
		// At 2 s the knight rises; at 3 s the fly flag is set while he is still at his start.
		Assert.True(cav.anim.GetBool("sobe"));
		Host.Run(1);
		Assert.True(cav.anim.GetBool("voa"));
		Assert.Equal(new Vector3(2, -2, 0), cav.transform.position);
		// Forces the fly state so the flight itself runs.
		cav.anim.Play("voa", 0);
		Host.Run(3);
		Assert.False(cav.gameObject.activeSelf);
		// He ends inactive within one unit of his target, saved as 1 under "Cavaleiro_posNPC_".
		Assert.True(Vector2.Distance(cav.transform.position, cad.npcDirection.position) <= 1);
		Assert.Equal(1, AppPrefs.GetInt("Cavaleiro_posNPC_"));
		Monta(cena, f);
		Assert.False(cav.gameObject.activeSelf);
		// On restart he is placed exactly on the target and stays inactive.
		Assert.Equal(cad.npcDirection.position, cav.transform.position);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void DinosaurFollowsTheBaitOnceNearByPath(bool muroNoCaminho)
	{
		GameObject dino = null;
		Monta(x =>
		{
			item = Item(x, "Carne", new Vector3(-3, -2, 0));
			dino = Cena.Obj("Dino", x.hub, new Vector3(5, -2, 0));
			dino.AddComponent<Seeker>();
			var l = dino.AddComponent<AILerp_Modify>(); l.speed = 2; l.canSearch = false; l.enabled = false;
			dino.AddComponent<AIDestinationSetter>();
			var d = dino.AddComponent<dinossauroNPC>();
			// The meat is the bait, and minDist 4 is how near it must be.
			Cena.Set(d, "atraiNPC", item); Cena.Set(d, "minDist", 4f);
			// A tall wall between the dinosaur at x 5 and the bait at x 2.
			if (muroNoCaminho) Cena.Muro(x.hub, new Vector3(3.5f, -1.25f, 0), 0.8f, 4.5f);
		});
		Assert.Equal(new Vector3(5, -2, 0), dino.transform.position);
		var isca = new Vector3(2, -2, 0);
		Program.Drag(Tela(item.transform.position), Tela(isca));
		Host.Run(4);
		// Bait dropped at (2, -2) is 3 units from the dinosaur, inside minDist 4: with no wall he
		// reaches it (0); with the wall he stays where he is, 3 away.
		Assert.Equal(muroNoCaminho ? 3f : 0f, Vector2.Distance(dino.transform.position, isca), 1);
	}

	// an NPC beside a padlock, tapped for a hint (its balloon)
	T Bicho<T>(Cena c, string name, Vector3 pos) where T : baseNPC
	{
		Cadeado(c, "Coroa");
		// The NPC is tagged and layered like a padlock, so taps reach it.
		var go = Cena.Obj(name, c.hub, pos, "cadeado", Cena.Toque);
		Cena.Box(go, 1, 1, true);
		var n = go.AddComponent<T>();
		// The NPC is tied to the padlock holding the crown, and its one-tap hint is on the NPC.
		n.anim = Corpo(go, out balao); n.cadeadoClass = cad; n.tips = Dica(go, balao);
		return n;
	}

	[Fact]
	public void MermaidTakesTheCrownAndStopsHinting()
	{
		sereiaNPC n = null;
		Monta(x =>
		{
			n = Bicho<sereiaNPC>(x, "Sereia", new Vector3(3, -2, 0));
			var mudo = Cena.Obj("Mudo", x.hub, Spot); // beside her, an NPC of the same padlock with no hint
			// A hint-less NPC on the same padlock, so filling it must not fail for an NPC with no
			// tips.
			mudo.AddComponent<Animator>(); mudo.AddComponent<baseNPC>().cadeadoClass = cad;
		});
		Solta();
		Host.Run(2);
		Assert.True(n.anim.GetBool("coroa"));
		// Once the padlock takes the crown, the mermaid holds it and her hint is disabled, so a
		// tap shows nothing.
		Assert.False(n.tips.enabled);
		Tap(n.transform.position);
		Host.Frame();
		Assert.False(balao.enabled);
	}

	[Fact]
	public void HummingbirdLeavesWhenItsPadlockHoldsAnItem()
	{
		beijaFlorNPC n = null;
		Monta(x =>
		{
			n = Bicho<beijaFlorNPC>(x, "BeijaFlor", new Vector3(4, -2, 0));
			// Untagged so tapping her is not at issue; the padlock has repeat and tilts between x
			// 0 and 4.
			n.tag = "Untagged";
			Cena.Set(cad, "repeat", true);
			cad.gameObject.AddComponent<InputAccelerometer>().limit = new Vector2(0, 4);
		});
		Tilt(1, 1.5f);
		// Tilting with the padlock empty does nothing to the bird or the padlock.
		Assert.True(n.enabled && cad.gameObject.activeSelf);
		// Tilts back to x 0 before the drop.
		Tilt(-1, 1.5f);
		Solta();
		Host.Run(2);
		Tilt(1, 1.5f);
		Assert.True(n.anim.GetBool("embora"));
		// Tilting with the padlock filled sends the bird away, hiding the padlock and turning off
		// her script and collider.
		Assert.False(cad.gameObject.activeSelf || n.enabled || n.GetComponent<BoxCollider2D>().enabled);
	}

	static InputAccelerometer Pedra(Cena c, string name, Vector3 pos, Vector2 limit, string tag = "Untagged")
	{
		var a = Cena.Sprite(name, c.hub, pos, tag).AddComponent<InputAccelerometer>();
		a.limit = limit;
		return a;
	}

	[Fact]
	public void TiltMovesObjectWithinItsLimit()
	{
		InputAccelerometer p = null;
		// limit holds the lowest and highest x the stone may reach, here -2 and 3.
		Monta(x => p = Pedra(x, "Pedra", Meio, new Vector2(-2, 3)));
		Tilt(0.1f, 1);
		// A 0.1 tilt is too small to move it.
		Assert.Equal(0, p.transform.position.x);
		Tilt(0.5f, 1);
		// A 0.5 tilt for one second moves it from 0 to about 2.
		Assert.Equal(2, p.transform.position.x, 1);
		Tilt(1, 2);
		// A full tilt stops it at the upper limit 3, and a full tilt back stops it at -2.
		Assert.Equal(new Vector3(3, -2, 0), p.transform.position);
		Tilt(-1, 3);
		Assert.Equal(new Vector3(-2, -2, 0), p.transform.position);
	}

	// the nest at x 2 (its key above it); a tilting object that comes to it
	static Cadeado_AcelerometerTrigger Ninho(Cena c, InputAccelerometer quem, out GameObject chave, out GameObject nova)
	{
		// The object gets a trigger box so it can meet the nest.
		Cena.Box(quem.gameObject, 0.8f, 0.8f, true);
		var n = Cena.Sprite("Ninho", c.hub, new Vector3(2, -2, 0), "cadeado", Cena.Toque);
		Cena.Box(n, 1, 1, true);
		Cena.Muro(n, n.transform.position, 0.6f, 0.6f, Cena.Base);
		// The nest tilts only from x 2 to 10, and a caller may narrow that.
		n.AddComponent<InputAccelerometer>().limit = new Vector2(2, 10);
		chave = Cena.Sprite("ChaveNinho", n, new Vector3(2, -1, 0));
		chave.AddComponent<Animator>().enabled = false;
		nova = Cena.Obj("NovaPos", n, new Vector3(2, 1, 0));
		var t = n.AddComponent<Cadeado_AcelerometerTrigger>();
		// The key and its new spot are wired through private fields.
		Cena.Set(t, "chave", chave); Cena.Set(t, "newPosChave", nova.transform);
		return t;
	}

	[Fact]
	public void AcelerometerTriggerWidensTheLimitAndMovesItsKeyOutThenBack()
	{
		InputAccelerometer flor = null; GameObject chave = null, nova = null;
		var c = Monta(x => Ninho(x, flor = Pedra(x, "Flor", new Vector3(-1, -2, 0), new Vector2(-2, 10), "cadeado"), out chave, out nova)
			.GetComponent<InputAccelerometer>().limit = new Vector2(2, 2));
		// About 0.7 s of right tilt brings the flower from x -1 to the nest.
		Tilt(1, 0.7f);
		Host.Run(1);
		// At the nest, the flower's upper limit widens from 10 to between 12 and 14, and the key
		// starts moving out.
		Assert.InRange(flor.limit.y, 12, 14);
		Assert.InRange(chave.transform.position.y, -0.9f, 0.9f);
		Tilt(-1, 1);
		Host.Run(3);
		Assert.Equal(10, flor.limit.y, 0);
		// Tilting away returns the limit to 10 and the key to (2, -1).
		Assert.Equal(new Vector2(2, -1), (Vector2)chave.transform.position);
		Tilt(1, 0.95f);
		Host.Run(4);
		Assert.True(flor.limit.y >= 21);
		// Staying at the nest widens the limit to at least 21 and moves the key to NovaPos for
		// good.
		Assert.Equal((Vector2)nova.transform.position, (Vector2)chave.transform.position);
		// The key ends up under the Fantasia world, with its animator on and actv set.
		Assert.Same(c.gm.worlds[(int)WORLD.Fantasia].transform, chave.transform.parent);
		Assert.True(chave.GetComponent<Animator>().enabled && chave.GetComponent<Animator>().GetBool("actv"));
	}

	[Theory]
	[InlineData(InfosItem.TypeObj.Comida, 13)]
	[InlineData(InfosItem.TypeObj.Madeira, 10)]
	public void AcelerometerTriggerWidensItsOwnLimitForTheRightObject(InfosItem.TypeObj tipo, int limite)
	{
		Cadeado_AcelerometerTrigger t = null;
		Monta(x =>
		{
			var bola = Item(x, "Bola", new Vector3(5, -2, 0));
			// The ball can't be picked, and its type comes from the row.
			var cc = bola.GetComponent<ChaveClass>(); cc.objAtivo = false; cc.typeObject = tipo;
			Cena.Sprite("Desenho", bola, bola.transform.position);
			var a = bola.AddComponent<InputAccelerometer>(); a.limit = new Vector2(-2, 10);
			t = Ninho(x, a, out _, out _);
			// Only Comida is accepted: a food ball widens the nest's upper limit from 10 to 13,
			// while wood leaves it at 10.
			t.typeAccepted.Add(InfosItem.TypeObj.Comida);
		});
		Tilt(-1, 0.6f);
		Host.Run(1);
		Assert.Equal(limite, (int)t.GetComponent<InputAccelerometer>().limit.y);
	}

	[Theory]
	[InlineData(false, 2)]
	[InlineData(true, 1)]
	public void TutorialShowsTheTiltHintAFewTimesUntilThePlayerTilts(bool inclina, int vezes)
	{
		TutorialAcelerometer t = null;
		var c = Monta(x =>
		{
			t = Cena.Obj("Tutorial", x.hub, Vector3.zero).AddComponent<TutorialAcelerometer>();
			// maxTime 4 and repeat 1 control how often the tilt hint comes back.
			t.maxTime = 4; t.repeat = 1; t.imgAcel = new Sprite();
			t.inputAccelerometer_obj = Pedra(x, "Pedra", Meio, new Vector2(-2, 3));
		});
		var b = c.timo.GetComponent<PlayerController>().balaoTip;
		int mostrou = 0;
		// Counts only frames where the balloon turns on, so a hint that stays up counts once.
		for (int i = 0; i < 600; i++)
		{
			bool antes = b.enabled;
			Host.Frame();
			// Each showing must use the tilt image; in the tilting row a small tilt follows at
			// once.
			if (b.enabled && !antes) { mostrou++; Assert.Same(t.imgAcel, b.img); if (inclina) Tilt(0.5f, 0.1f); }
		}
		// Without tilting the hint shows twice; a tilt after the first showing stops it at once,
		// and either way the tutorial disables itself.
		Assert.Equal(vezes, mostrou);
		Assert.False(t.enabled);
	}

	[Fact]
	public void SceneAnimatorTriggersRandomAnimatorsOverTime()
	{
		var anims = new List<Animator>();
		Monta(x =>
		{
			for (int i = 0; i < 3; i++) anims.Add(Cena.Sprite("Peixe" + i, x.hub, new Vector3(i, 3, 0)).AddComponent<Animator>());
			var sa = Cena.Obj("Animador", x.hub, Vector3.zero).AddComponent<SceneAnimator>();
			sa.animators = anims; sa.qntMaxAnim = 3;
			// With maxTime 5, no trigger is set by 2 s, and one is by 3.5 s.
			Cena.Set(sa, "maxTime", 5f);
		});
		for (int vez = 0; vez < 2; vez++)
		{
			Host.Run(vez == 0 ? 2 : 3.5f);
			Assert.DoesNotContain(anims, a => a.GetBool("ativa"));
			Host.Run(1.5f);
			Assert.Contains(anims, a => a.GetBool("ativa"));
			// Triggers are reset so the second round starts clean; it checks the next window, 3.5
			// s on and then 1.5 s more.
			anims.ForEach(a => a.ResetTrigger("ativa"));
		}
	}

	// bushes that fade away when the player steps into the area in front of them; stones go, flowers come
	static BlockAreaTrigger Arbustos(Cena c, bool repeat)
	{
		var area = Cena.Obj("Arbustos", c.hub, Meio);
		Cena.Box(area, 2, 2, true);
		var b = area.AddComponent<BlockAreaTrigger>();
		b.repeat = repeat; b.fadeAudio = new AudioClip { name = "fade" };
		b.sr = new List<SpriteRenderer>();
		for (int i = 0; i < 2; i++)
		{
			// Two bush obstacles beside the area, each with a collider that must turn off when
			// faded.
			var s = Cena.Sprite("Arbusto" + i, area, new Vector3(3, -3 + 2 * i, 0), "Untagged", Cena.Obstaculo);
			Cena.Box(s, 1, 1, false);
			b.sr.Add(s.GetComponent<SpriteRenderer>());
		}
		var d = area.AddComponent<DesativaObjectsTrigger>();
		d.goDesactv = new List<GameObject> { Cena.Obj("Pedras", c.hub, Spot) };
		d.goActive = new List<GameObject> { Cena.Obj("Flores", c.hub, Spot) };
		// Stones are there to go and flowers start hidden to come.
		d.goActive[0].SetActive(false);
		return b;
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void BlockAreaFadesItsSpritesWhenThePlayerStepsInSavedOrBackWhenRepeat(bool repeat)
	{
		BlockAreaTrigger b = null;
		Monta(x => b = Arbustos(x, repeat), f);
		// Walking into the area at Meio starts the fade and plays its clip.
		Tap(Meio);
		Host.Run(3);
		Assert.Contains(b.fadeAudio, Host.Played);
		Host.Run(2);
		// Every bush ends fully transparent, inactive and without a collider.
		Assert.All(b.sr, s => Assert.True(s.color.a == 0 && !s.gameObject.activeSelf && !s.GetComponent<BoxCollider2D>().enabled));
		// Only a one-time area saves its name; with repeat nothing is saved.
		Assert.Equal(!repeat, AppPrefs.HasKey(b.name));
		if (repeat)
		{
			// Stepping out of the area brings the bushes back with their colliders.
			Tap(new Vector3(-5, 0, 0));
			Host.Run(5);
			Assert.All(b.sr, s => Assert.True(s.color.a == 1 && s.gameObject.activeInHierarchy && s.GetComponent<BoxCollider2D>().enabled));
			return;
		}
		// The check runs once in this scene and again after Monta restarts from the saved prefs:
		// the area stays gone and the stones and flowers stay swapped.
		for (int vez = 0; vez < 2; vez++, Monta(x => b = Arbustos(x, false), f))
		{
			var d = b.GetComponent<DesativaObjectsTrigger>();
			Assert.False(b.gameObject.activeSelf || b.sr[0].gameObject.activeInHierarchy);
			Assert.True(!d.goDesactv[0].activeSelf && d.goActive[0].activeSelf);
		}
	}

	[Fact]
	public void FootstepsOfTheAreaAreUsedWhileThePlayerWalksOnIt()
	{
		AudioPassosTrigger grama = null;
		var c = Monta(x =>
		{
			var g = Cena.Obj("Grama", x.hub, new Vector3(2, -2, 0));
			// A 3 by 2 grass trigger around (2, -2).
			Cena.Box(g, 3, 2, true);
			grama = g.AddComponent<AudioPassosTrigger>(); grama.passosAudio = Cena.Clips("grama", 2);
		});
		var audio = c.timo.GetComponent<PlayerController>().audioScript;
		Tap(new Vector3(3, -2, 0));
		Host.Run(4);
		// While Timo walks on it his footsteps use the grass clips.
		Assert.Same(grama.passosAudio, audio.passos);
		Assert.Contains(Host.Played, a => a.name.StartsWith("grama"));
		Tap(new Vector3(-5, 0, 0));
		Host.Run(1);
		// Clears the steps played while leaving, so only later steps are checked.
		Host.Played.Clear();
		Host.Run(3);
		Assert.Same(audio.passosPadrao, audio.passos);
		Assert.NotEmpty(Host.Played);
		// Off the grass the default steps come back, and every clip played is a "passo" clip.
		Assert.All(Host.Played, a => Assert.StartsWith("passo", a.name));
	}
}
