using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using Xunit;

public class BossTests
{
	// frames until cond (at most max seconds); anima plays what the animator controller would
	static bool Ate(Func<bool> cond, float max, Action anima = null)
	{
		// Frames step by 1/30 s, so a max of 10 allows up to 300 frames.
		for (float t = 0; t < max && !cond(); t += 1 / 30f) { Host.Frame(); anima?.Invoke(); }
		// cond is read once more, so a success on the last frame counts.
		return cond();
	}
	static GameObject O(GameObject p, float x, float y, string n = "P") => Cena.Obj(n, p, new Vector3(x, y, 0));
	static Transform T(GameObject p, float x, float y) => O(p, x, y).transform;
	static void Toca(Cena c, Component o) => Program.Tap(c.gm.cam.WorldToScreenPoint(o.transform.position));
	/// <summary>
	/// kv alternates member names and values, and Cena.Set sets one pair at a time.
	/// </summary>
	static void S(object o, params object[] kv) { for (int i = 0; i < kv.Length; i += 2) Cena.Set(o, (string)kv[i], kv[i + 1]); }
	static GameObject Andador(string n, GameObject m, float x, string tag, float speed)
	{
		var go = Cena.Sprite(n, m, new Vector3(x, 0, 0), tag);
		go.AddComponent<Seeker>(); go.AddComponent<AILerp_Modify>().speed = speed; go.AddComponent<AIDestinationSetter>(); go.AddComponent<Animator>();
		return go;
	}
	static GameObject Item(GameObject p, Vector3 pos, WORLD w)
	{
		var i = Cena.Sprite("Item", p, pos, "dynamic", Cena.Toque);
		Cena.Box(i, 0.6f, 0.6f, false);
		i.AddComponent<ChaveClass>().worldNow = w; i.AddComponent<ChavePosition>();
		return i;
	}

	class Med { public BossMedievalTrigger bt; public BossMedieval bm; public ClariceAI ai; public List<GameObject> vasos = new List<GameObject>(); }

	// the medieval arena: floor button, gate, Clarice, the boss with its waypoints and vases, the trigger
	static Med Medieval(Cena c)
	{
		var a = new Med();
		var m = c.gm.worlds[0];
		// Enters world 0 directly, with no travel or fade.
		m.SetActive(true); c.hub.SetActive(false); c.gm.worldNow = WORLD.Medieval;
		c.btClarice.gameObject.SetActive(false); // her portrait shows when she joins
		var botao = O(m, -4, -3);
		O(botao, -4, -3); Cena.Box(botao, 1, 1, true);
		botao.AddComponent<Animator>(); botao.AddComponent<FocusPoint>(); botao.AddComponent<CadeadoClass>();
		var vision = O(m, 5, 3, "BlockVision"); vision.AddComponent<BlockAreaTrigger>();
		var portao = O(m, -6, 0, "PortaoBoss");
		// The gate's block sits at (-6, 0) and opens by moving to (-6, 2.5).
		S(portao.AddComponent<PassagemTrigger>(), "blockPassage", Cena.Muro(portao, new Vector3(-6, 0, 0), 0.6f, 2f), "moveBlockTo", T(portao, -6, 2.5f));
		// The fight's loop, shared by the boss and Clarice, runs along the corners of the box from
		// (-2, -2.5) to (3, 2.5).
		var way = new List<Transform> { T(m, 3, 2.5f), T(m, 3, -2.5f), T(m, -2, -2.5f), T(m, -2, 2.5f) };
		var cl = Andador("ClariceAI", m, 6, "Untagged", 2.6f);
		cl.GetComponent<SpriteRenderer>().enabled = false;
		var col = cl.AddComponent<CircleCollider2D>(); col.radius = 0.4f; col.isTrigger = true;
		a.ai = cl.AddComponent<ClariceAI>();
		a.ai.waypoints = way; a.ai.defaultWaypoint = T(m, 1, 0); a.ai.portao = portao; a.ai.coliderStatus = true;
		a.ai.desactive = O(m, -6, -3); (a.ai.triggerCamera = O(m, 0, 0)).SetActive(false);
		// Clarice stays off until the boss reaches the cage.
		cl.SetActive(false);
		var boss = Andador("BossMedieval", m, 4, "boss", 3);
		Cena.Box(boss, 1, 1, true);
		a.bm = boss.AddComponent<BossMedieval>();
		a.bm.waypoints = way; a.bm.deathWaypoint = T(m, 1, 1); a.bm.bossClassClarice = a.ai; a.bm.vasos = a.vasos;
		S(a.bm, "aiDestinationClarissePos", cl.GetComponent<AIDestinationSetter>());
		// Three vases stand at x -4 and y 2.5, 0 and -2.5, each holding a medieval item as its
		// first child.
		for (int i = 0; i < 3; i++)
		{
			var v = O(m, -4, 2.5f - 2.5f * i);
			v.AddComponent<Animator>(); Item(v, v.transform.position, WORLD.Medieval);
			v.SetActive(false); a.vasos.Add(v);
		}
		// The boss stays off until AtivaBoss.
		boss.SetActive(false);
		var tr = O(m, -4, 0);
		Cena.Box(tr, 1, 3, true);
		a.bt = a.ai.bossMedievalTrigger = tr.AddComponent<BossMedievalTrigger>();
		a.bt.bossMedieval = boss; a.bt.portao = portao; a.bt.clariceAI = cl; a.bt.botãoBoss = botao; a.bt.blockVision = vision;
		return a;
	}

	[Fact]
	public void MedievalFightFromTheCageToClaricesVictory()
	{
		string prefs = System.IO.Path.GetTempFileName();
		Med a = null;
		var c = Cena.Monta(prefs, x => a = Medieval(x));
		Host.Run(2.5f);
		// This is the gate's block collider, which is on while the gate is shut.
		var bloco = a.ai.portao.GetComponentInChildren<BoxCollider2D>();
		var timo = c.timo.GetComponent<PlayerController>();
		a.ai.portao.GetComponent<PassagemTrigger>().MoveBlock(); Host.Run(1.5f); // the gate was open
		a.bt.AtivaBoss(); // the scene's wiring, as Timo steps into the arena
		Host.Run(5.5f);
		Assert.True(bloco.enabled && timo.presoGrade && a.bm.gameObject.activeSelf);
		Assert.False(c.target.activeSelf || a.bt.gameObject.activeSelf);
		Assert.True(Ate(() => a.ai.gameObject.activeSelf, 10)); // the boss reached the cage: Clarice comes
		var an = a.ai.GetComponent<Animator>();
		// The stub animator plays nothing by itself, so the test plays her arrival and then Idle.
		an.Play("Chegada", 0); Host.Run(1); an.Play("Idle", 0);
		// Waits for the first life the boss loses before the vases.
		Assert.True(Ate(() => a.bm.health == 3, 15));
		var lerp = a.bm.GetComponent<AILerp_Modify>(); var lc = a.ai.GetComponent<AILerp_Modify>();
		// Each vase costs one life, leaving 2, then 1, then 0 after the third.
		for (int i = 0; i < 3; i++)
		{
			// a vase thrown where the boss is heading, a point Clarice has passed
			Assert.True(Ate(() => a.bm.stateAtual == StateBoss.Move && a.vasos[i].activeSelf && lerp.remainingDistance > 3
				&& lerp.remainingDistance < 99 && Vector2.Distance(lerp.destination, lc.destination) > 1, 20));
			Program.Drag(c.gm.cam.WorldToScreenPoint(a.vasos[i].transform.position), c.gm.cam.WorldToScreenPoint(lerp.destination));
			Assert.True(Ate(() => a.bm.health == 2 - i, 15));
		}
		Action vitoria = () => an.Play(an.GetBool("vitoria") ? "Vitoria" : "Idle", 0); // Clarice's animator
		// A 1 s death clip is given because the stub's controller has no clips unless a test sets
		// them.
		a.bm.GetComponent<Animator>().runtimeAnimatorController.animationClips = new[] { new AnimationClip { name = "Death", length = 1 } };
		Assert.True(Ate(() => Vector2.Distance(a.bm.transform.position, a.bm.deathWaypoint.position) < 0.3f, 20, vitoria));
		Host.Run(0.5f); // its death clip plays before it goes
		Assert.True(a.bm.gameObject.activeSelf && Ate(() => !a.bm.gameObject.activeSelf, 1, vitoria));
		Assert.True(Ate(() => !a.ai.gameObject.activeSelf, 20, vitoria));
		Assert.True(c.canvas.transform.Find("PainelTutorial").gameObject.activeSelf);
		Assert.False(timo.presoGrade || timo.anim.GetBool("cantMove"));
		Assert.True(c.target.activeSelf && c.btClarice.gameObject.activeSelf);
		Host.Run(1.5f);
		// Clarice's joining is saved and the gate opens.
		Assert.True(AppPrefs.GetInt("_clarice_") == 1 && !bloco.enabled && Host.Errors.Count == 0);
		Cena.Monta(prefs, x => a = Medieval(x)); // next start: no fight
		Host.Run(1);
		// With Clarice saved, the trigger and the desactive object start off.
		Assert.False(a.bt.gameObject.activeSelf || a.ai.desactive.activeSelf);
		Assert.Empty(Host.Errors);
		System.IO.File.Delete(prefs);
	}

	[Fact]
	public void MedievalBossIsHitOnlyWhenClariceCanFight()
	{
		Med a = null;
		Cena.Monta(extra: x => a = Medieval(x));
		Host.Run(2.5f);
		a.ai.bmClass = a.bm; a.ai.stateAtual = a.bm.stateAtual = StateBoss.Move; // mid-fight: the boss chases Clarice
		a.ai.gameObject.SetActive(true); a.bm.gameObject.SetActive(true);
		Host.Run(0.5f);
		var col = a.bm.GetComponent<BoxCollider2D>();
		// The vase's item is what hits, so the test moves it by hand.
		var vaso = a.vasos[0].transform.GetChild(0);
		Assert.True(col.enabled && !a.bm.invicible && a.vasos[0].activeSelf);
		vaso.position = a.ai.transform.position; Host.Run(0.2f); // a vase on Clarice: the boss can't be hit for 4 s
		Assert.True(!a.ai.coliderStatus && a.bm.invicible && !col.enabled);
		Assert.True(Ate(() => col.enabled, 4.5f) && !a.bm.invicible);
		vaso.position = a.bm.transform.position; Host.Frame(); Host.Frame(); // on the boss it stuns it: Clarice runs at it
		// Health is 4 here: the stun costs nothing, and her blow takes it to 3.
		Assert.Equal((StateBoss.Hit, StateBoss.Atk, 4, false), (a.bm.stateAtual, a.ai.stateAtual, a.bm.health, a.vasos[0].activeSelf));
		Assert.True(Ate(() => a.bm.health == 3, 10)); // her blow: a life less, invincible until she is back on her way
		Assert.True(a.bm.invicible && !col.enabled && a.bm.GetComponent<Animator>().GetBool("hit"));
		Assert.True(Ate(() => a.bm.stateAtual == StateBoss.Move, 10));
		// Gives one frame for the collider and the next vase to come back.
		Host.Frame();
		Assert.True(col.enabled && !a.bm.invicible && a.vasos[1].activeSelf);
		Assert.Empty(Host.Errors);
	}

	// the pirate arena: the boss, its cannons, marks, ball, medallion, bridge; the shots' spots posTiro[1..4], the left
	// statue's row (1, 3) above the right one's (2, 4); two levers and their statues, the statue `comObjeto` (0 left, 1 right)
	// holding its object
	static BossPirata Pirata(Cena c, int comObjeto)
	{
		var m = c.mundo;
		m.SetActive(true); c.hub.SetActive(false); c.gm.worldNow = WORLD.Piratas;
		var boss = Cena.Sprite("BossPirata", m, Vector3.zero, "boss");
		Cena.Box(boss, 1, 1, false);
		boss.AddComponent<Animator>(); boss.AddComponent<DesequilibraPlayerPirata>();
		var p = boss.AddComponent<BossPirata>();
		p.health = 2; p.speed = 1; p.timeWaitBetweenShots = 6; p.shotFire = false; p.pirataTrigger = new List<BossPirataTrigger>(); p.alavanca_Boss = new List<Alavanca_BossPirata>();
		p.canhaoEsquerdo = T(m, -0.7f, -0.8f); p.canhaoDireito = T(m, 0.7f, -0.8f);
		for (int i = 0; i < 5; i++)
		{
			// Spots 1 and 3 lie on y -1.8 and spots 0, 2 and 4 on -3.4, with each mark 0.3 lower:
			// spot 3 is at (1.8, -1.8) and its mark at (1.8, -2.1).
			float x = new[] { 0, -1.8f, -0.7f, 1.8f, 0.7f }[i], y = i % 2 == 1 ? -1.8f : -3.4f;
			p.posTiro.Add(T(m, x, y)); p.posMarca.Add(T(m, x, y - 0.3f));
		}
		// Ball and mark are built outside the worlds, and they are given both as assets under
		// these paths and in the boss's fields.
		var bola = O(null, 0, 0, "BolaTiro");
		var cc = bola.AddComponent<CircleCollider2D>(); cc.radius = 0.25f; cc.isTrigger = true;
		bola.AddComponent<BolaTiro>().speed = 1;
		var marca = O(null, 0, 0, "MarcaTiro"); marca.AddComponent<Animator>();
		Host.RegisterAsset("Prefebs/BolaTiro", bola); Host.RegisterAsset("Prefebs/MarcaTiro", marca);
		S(p, "prefebBolaCanhao", bola, "prefebMarcaTiro", marca);
		p.fumacas = new List<Animator> { O(boss, 0, 1).AddComponent<Animator>() };
		p.medalhaoChave = Cena.Sprite("Medalhao", m, new Vector3(-3, 0.5f, 0));
		// Off until the boss is beaten, when the test expects both turned on.
		p.medalhaoChave.AddComponent<ChaveLivro>().enabled = false; p.medalhaoChave.SetActive(false);
		boss.SetActive(false);
		var ponte = O(m, 0.5f, -3);
		for (int k = 0; k < 2; k++)
		{
			var pos = p.posTiro[1 + 3 * k].position; // its start: left 1, right 4
			var est = Cena.Obj("Estatua", m, pos);
			Cena.Obj("P", est, pos); Cena.Box(est, 0.8f, 0.8f, true);
			// The other statue's item lies away from it, at (-4, -3) for the left and (-4, 3) for
			// the right.
			S(est.AddComponent<CadeadoClass>(), "perfectObject", Item(m, k == comObjeto ? pos : new Vector3(-4, 6 * k - 3, 0), WORLD.Piratas),
				"repeat", true); // keeps its collider once its object is in: the ball meets it
			est.AddComponent<BolaCanhaoTrigger>();
			// The levers stand at (-5, -1.5) on the left and (-5, 2.5) on the right.
			var lv = Cena.Sprite(k == 0 ? "Alavanca_pirata_Esquerda" : "Alavanca_pirata_Direita", m, new Vector3(-5, 4 * k - 1.5f, 0), "cadeado", Cena.Toque);
			Cena.Box(lv, 0.8f, 0.8f, true);
			lv.AddComponent<FocusPoint>().time = 1;
			var al = lv.AddComponent<Alavanca_BossPirata>();
			p.alavanca_Boss.Add(al);
			al.estatuaMove = est; al.distMin = 2;
			// Point p stands at pointsToMove[1 - p], so the left statue goes to spot 1 or 3 and
			// the right to spot 4 or 2.
			al.pointsToMove = new List<GameObject> { p.posTiro[3 - k].gameObject, p.posTiro[1 + 3 * k].gameObject };
			al.pointsToMove[0].transform.eulerAngles = new Vector3(0, 0, 30); // also the lever's angles
			S(al, "alavancaToRotate", al.pointsToMove, "alavanca", O(lv, -5, 0), "nghtTween", new List<GameObject>(), "timeMove", 1f, "bossPirata", boss);
			var tg = lv.AddComponent<BossPirataTrigger>();
			tg.enabled = false; tg.bossPirata = boss; tg.ponte = ponte; tg.maxCameraPos = new Vector3(0, 1, -10);
			p.pirataTrigger.Add(tg);
		}
		// Each lever is given the other's.
		S(p.alavanca_Boss[0], "otherAlavancaEstatua", p.alavanca_Boss[1].gameObject); S(p.alavanca_Boss[1], "otherAlavancaEstatua", p.alavanca_Boss[0].gameObject);
		return p;
	}

	// a volley as the boss's animator plays it ("prepara", its event PreparaTiro, the mark, the shot); a statue on the
	// shot's spot holding its object sends the ball back (a life less), else the ball lands there: the boss's hit. The spot
	static int Volley(BossPirata p)
	{
		var an = p.GetComponent<Animator>();
		Assert.True(Ate(() => an.GetBool("preparaEsquerdo") || an.GetBool("preparaDireito"), 8));
		string s = an.GetBool("preparaEsquerdo") ? "Esquerdo" : "Direito";
		// Stub triggers stay set until reset, so each is cleared as the test plays its state.
		an.ResetTrigger("prepara" + s); an.Play("prepara" + s, 0);
		// The stub animator raises no clip events, so the test calls the event itself.
		p.PreparaTiro();
		Assert.True(Ate(() => an.GetBool("tiro" + s), 3));
		an.ResetTrigger("tiro" + s); an.Play("idle_costas", 0);
		// The spot is found from where the mark landed.
		int lado = p.posMarca.FindIndex(t => t.position == p.marcaTiro.transform.position), vida = p.health;
		var bola = p.bolaCanhao;
		// Worked out before the ball arrives, from where the statues stand now.
		bool volta = p.alavanca_Boss.Exists(a => Vector2.Distance(a.estatuaMove.transform.position, p.posTiro[lado].position) < 0.1f
			&& a.estatuaMove.GetComponent<CadeadoClass>().hasPlacedObject);
		// The left cannon fires at spots 0 to 2, the right at spots 3 and 4.
		Assert.True(Ate(() => p.bolaCanhao == null, 3) && !bola.activeSelf && lado < 3 == (s == "Esquerdo"));
		Host.Run(1); // a ball sent back has no other ending
		// A ball sent back costs a life, leaves acertouTiro false and ends away from the spot.
		Assert.Equal((volta ? vida - 1 : vida, !volta, !volta), (p.health, p.acertouTiro, bola.transform.position == p.posTiro[lado].position));
		return lado;
	}

	[Fact]
	public void PirateFightFromTheLeverToTheMedallion()
	{
		BossPirata p = null;
		var c = Cena.Monta(extra: x => p = Pirata(x, 1));
		Host.Run(2.5f);
		// This is the right lever, and its statue holds its object.
		var al = p.alavanca_Boss[1]; var tg = p.pirataTrigger[1];
		Toca(c, al); // too far: Timo walks up to it
		Host.Run(1.5f);
		Assert.Equal(0, al.point);
		Toca(c, al); Toca(c, al); // near: the statue goes to its next point (spot 2), once while it moves, the lever turns
		Host.Run(1.2f);
		Assert.Equal((p.posTiro[2].position, 1), (al.estatuaMove.transform.position, al.point));
		Assert.Equal(30, al.transform.GetChild(0).eulerAngles.z, 1);
		Assert.True(tg.enabled && !p.alavanca_Boss[0].GetComponent<FocusPoint>().enabled); // its statue holds its object
		Assert.True(Ate(() => p.gameObject.activeSelf && !tg.ponte.activeSelf, 4));
		p.GetComponent<Animator>().Play("idle_costas", 0); // its entrance ends
		Assert.Equal((1, 2), (Volley(p), p.health)); // first at the statue without its object: the boss is unhurt
		Assert.Equal((2, 1), (Volley(p), p.health)); // then at the one holding it, by its lever's point: sent back
		// The trigger's camera bound is applied.
		Assert.Equal(tg.maxCameraPos, c.gm.boundCamera.maxCameraPos);
		Assert.True(Ate(() => c.target.activeSelf && !c.gm.evntClick.blockClick, 3)); // the player plays again
		for (int i = 0; i < 30 && p.health > 0; i++) Volley(p); // then anywhere: spot 2 sends it back
		Assert.True(Ate(() => !p.gameObject.activeSelf, 3));
		Assert.True(p.medalhaoChave.activeSelf && p.medalhaoChave.GetComponent<ChaveLivro>().enabled);
		Assert.Empty(Host.Errors);
	}

	// the levers' points (statues where they left them): the first shot at the start spot of the statue without its
	// object (left 1, right 4), lands; the second at the one holding it (left: 0 → 1, 1 → 3; right: 0 → 4, 1 → 2), sent back
	[Theory]
	[InlineData(0, 1, 0, 4, 3)] // the right statue, holding nothing, at spot 4
	[InlineData(1, 1, 0, 1, 4)] // no statue at spot 1
	[InlineData(0, 0, 1, 4, 1)] // no statue at spot 4
	public void PirateBallComesBackFromTheStatueHoldingItsObject(int comObjeto, int pontoE, int pontoD, int primeiro, int segundo)
	{
		BossPirata p = null;
		Cena.Monta(extra: x => p = Pirata(x, comObjeto));
		Host.Run(2.5f);
		foreach (var al in p.alavanca_Boss)
		{
			// The statues are placed straight at their points, with no lever turning.
			al.point = al == p.alavanca_Boss[0] ? pontoE : pontoD;
			al.estatuaMove.transform.position = al.pointsToMove[1 - al.point].transform.position;
		}
		// Three lives, so two volleys leave it alive.
		p.health = 3; p.gameObject.SetActive(true);
		p.GetComponent<Animator>().Play("idle_costas", 0);
		Assert.Equal((primeiro, 3), (Volley(p), p.health));
		Assert.Equal((segundo, 2), (Volley(p), p.health));
		Assert.Empty(Host.Errors);
	}

	// the chance grows with the hits, counted up to qntHitLimit: none without hits, sure at 4 * 24 + 4 = 100
	[Theory]
	[InlineData(0, 5, false)]
	[InlineData(30, 24, true)]
	public void StaggerChanceGrowsWithHitsUpToItsLimit(int hits, int limite, bool cambaleia)
	{
		BossPirata p = null;
		var c = Cena.Monta(extra: x => p = Pirata(x, 0));
		Host.Run(2.5f);
		var d = p.GetComponent<DesequilibraPlayerPirata>();
		// Thirty hits over a limit of 24 are counted as 24.
		d.qntHit = hits; d.qntHitLimit = limite;
		p.stateAtual = StateBoss.Null; p.start = true; p.gameObject.SetActive(true); // the fight is on
		var lerp = c.timo.GetComponent<AILerp_Modify>(); var anim = c.timo.GetComponent<PlayerController>().anim;
		// A stagger stops Timo within 6 s, and with no hits it never comes.
		Assert.Equal(cambaleia, Ate(() => !lerp.canMove, 6));
		Assert.Equal(Math.Min(hits, limite), d.qntHit);
		Assert.Equal(cambaleia, anim.GetBool("accelerometer") && anim.GetBool("cantMove") && !c.target.activeSelf);
		Assert.True(Ate(() => lerp.canMove, 4.5f)); // control comes back
		Assert.True(c.target.activeSelf && c.gm.mainCanvasGraphicRaycast.enabled && !anim.GetBool("cantMove") && Host.Errors.Count == 0);
	}
}
