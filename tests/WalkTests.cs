/*
 * Runs the game scene frame by frame through Host and taps screen points projected from world
 * positions. It checks walking around walls, taps that must not move Timo, the camera's following,
 * focus and zoom, the character swap, and Clarice's jump over a padlocked passage. Each test runs
 * 2.5 seconds before its first tap, and most end by asserting Host logged no errors. Animator
 * states are played by hand on layer 1, as Switch does for the swap and the jump test does for the
 * landing.
 */
using System;
using Pathfinding;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WalkTests
{
	/// <summary>
	/// Both overloads project a world point, or a component's position, through the game camera so
	/// the tap lands on that spot on screen.
	/// </summary>
	static void Tap(Cena c, Vector3 world) => Program.Tap(c.gm.cam.WorldToScreenPoint(world));
	static void Tap(Component bt) => Program.Tap(GameMaster.Instance.cam.WorldToScreenPoint(bt.transform.position));
	/// <summary>
	/// The tests expect this true in normal play and false while a swap, jump or landing is under
	/// way.
	/// </summary>
	static bool Control(Cena c) => c.target.GetComponent<TargetMover_Touch>().onlyOnDoubleClick;
	static Animator Anim(GameObject p) => p.GetComponent<PlayerController>().anim;

	// frames for that long, calling each after every frame
	static void Run(float seconds, Action each)
	{
		// Time is counted in thirtieths of a second, so Run(5, …) makes about 150 frames; checking
		// after each frame catches states that pass only briefly.
		for (float t = 0; t < seconds; t += 1 / 30f) { Host.Frame(); each(); }
	}

	// the switch as the host's animation controller plays it: the switch state on layer 1, then Idle
	static void Switch(Cena c, Component bt, string state)
	{
		Tap(bt);
		// The tap only starts the swap; while this state plays, input must stay off.
		Anim(c.gm.activatedPlayer).Play(state, 1);
		Host.Run(1.5f);
		Assert.False(Control(c));
		Anim(c.gm.activatedPlayer).Play("Idle", 1);
		Host.Run(0.2f);
	}

	// a passage in a wall at x = 0 held by a needClarice padlock (2x2 trigger, its block its first child) that jumps her over
	static ClariceJumpTrigger Passagem(Cena x, bool xPos = true, bool yPos = false)
	{
		// Each wall is 0.5 wide and 4 tall, spanning y 1 to 5 and -5 to -1, so the 2x2 padlock
		// fills the gap between them.
		Cena.Muro(x.hub, new Vector3(0, 3, 0), 0.5f, 4); Cena.Muro(x.hub, new Vector3(0, -3, 0), 0.5f, 4);
		var cad = Cena.Sprite("CadeadoClarice", x.hub, Vector3.zero, "cadeado", Cena.Toque);
		Cena.Box(cad, 2, 2, true);
		// This block, 0.5 wide and 2 tall at the padlock's centre, is what stops Timo in the gap.
		Cena.Muro(cad, Vector3.zero, 0.5f, 2, Cena.Base);
		Cena.Set(cad.AddComponent<CadeadoClass>(), "needClarice", true);
		var j = cad.AddComponent<ClariceJumpTrigger>();
		j.xPos = xPos; j.yPos = yPos;
		j.destinationPos = Cena.Obj("Destino", cad, Vector3.zero).transform;
		return j;
	}

	[Fact]
	public void TimoWalksAroundAWallAndTurnsToHisWay()
	{
		// The wall spans y -2.5 to 2.5 between Timo's start at (-5,0) and the origin, so a
		// straight walk would cross it.
		var c = Cena.Monta(null, x => Cena.Muro(x.hub, new Vector3(-2.5f, 0, 0), 0.6f, 5));
		Host.Run(2.5f);
		var anim = Anim(c.timo);
		bool andou = false, dentro = false;
		Tap(c, Vector3.zero);
		Run(5, () =>
		{
			var p = c.timo.transform.position;
			dentro |= Mathf.Abs(p.x + 2.5f) < 0.3f && Mathf.Abs(p.y) < 2.5f;
			andou |= anim.GetBool("moving");
		});
		Assert.True(andou); Assert.False(dentro);
		Assert.True(Vector2.Distance(c.timo.transform.position, Vector2.zero) < 0.3f, c.timo.transform.position.ToString());
		Assert.False(anim.GetBool("moving"));
		// Having walked right he has a positive x scale; walking left must give a direction near
		// 0/360 and a negative scale.
		Assert.True(c.timo.transform.localScale.x > 0);

		Tap(c, new Vector3(-1.5f, 0, 0));
		Host.Run(0.2f);
		Assert.True(anim.GetBool("moving"));
		float dir = anim.GetFloat("direction");
		Assert.True(dir < 10 || dir > 350, dir.ToString());
		Assert.True(c.timo.transform.localScale.x < 0);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TapsOverUIOrOnAShutOrBlockedSpotDoNotWalkThroughWalls()
	{
		// a shut box of walls around (3,0): its walls from x 1.75 to 4.25, y -1.25 to 1.25; a panel over the ground at (-2.2,0)
		var c = Cena.Monta(null, x =>
		{
			Cena.Muro(x.hub, new Vector3(3, 1, 0), 2.5f, 0.5f); Cena.Muro(x.hub, new Vector3(3, -1, 0), 2.5f, 0.5f);
			Cena.Muro(x.hub, new Vector3(2, 0, 0), 0.5f, 2.5f); Cena.Muro(x.hub, new Vector3(4, 0, 0), 0.5f, 2.5f);
			Cena.UI("Painel", x.canvas, new Vector2(-300, 0), new Vector2(200, 200));
		});
		Host.Run(2.5f);
		// The panel covers this ground point, so the tap must hit the UI and leave target and Timo
		// at x = -5.
		Tap(c, new Vector3(-2.2f, 0, 0));
		Host.Run(1);
		Assert.Equal(-5, c.target.transform.position.x, 2);
		Assert.Equal(-5, c.timo.transform.position.x, 2);

		bool naCaixa = false;
		Action dentro = () => { var p = c.timo.transform.position; naCaixa |= p.x > 1.75f && p.x < 4.25f && Mathf.Abs(p.y) < 1.25f; };
		Tap(c, new Vector3(2.6f, 0, 0));   // inside the box: to the nearest spot outside it
		Run(4, dentro);
		Assert.False(Anim(c.timo).GetBool("moving"));
		// The nearest open spot is left of the box, between x = 1 and the left wall's outer face
		// at 1.75.
		Assert.InRange(c.timo.transform.position.x, 1, 1.75f);
		Tap(c, new Vector3(4, 0, 0));   // on its right wall: around the box, beside the wall
		Run(5, dentro);
		Assert.False(naCaixa);
		Assert.InRange(c.timo.transform.position.x, 4.25f, 5);
		Assert.Empty(Host.Errors);
	}
	[Fact]
	public void CameraFollowsTheActivePlayerWithinItsBounds()
	{
		// The camera is kept to x -3..3 and y -1..1.
		var c = Cena.Monta(null, x => { x.gm.boundCamera.minCameraPos = new Vector3(-3, -1, -10); x.gm.boundCamera.maxCameraPos = new Vector3(3, 1, -10); });
		Host.Run(2.5f);
		var cam = c.cam.transform;
		Assert.Equal(new Vector3(-3, 0, -10), cam.position);   // Timo at (-5,0): held at the min bound
		float antes = cam.position.x; bool seguiu = true;
		Tap(c, new Vector3(5, 2, 0));
		// The camera may hold still but must never move back left while Timo walks right.
		Run(5, () => { seguiu &= cam.position.x >= antes; antes = cam.position.x; });
		Assert.True(seguiu);
		Assert.Equal(new Vector3(3, 1, -10), cam.position);    // Timo at (5,2): held at the max bound
		Tap(c, Vector3.zero);
		Host.Run(4);
		var parada = cam.position;
		Assert.True(Vector2.Distance(parada, c.timo.transform.position) < 1);
		Tap(c, new Vector3(0.5f, 0, 0));                        // a step within movementThreshold: the camera stays
		Host.Run(1.5f);
		Assert.Equal(0.5f, c.timo.transform.position.x, 2);
		Assert.Equal(parada, cam.position);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CameraFocusesOnAPointAndComesBack()
	{
		FocusPoint f = null;
		// With time = 1, the checks at 0.8 s fall inside the focus and those at 1.3 s after it.
		var c = Cena.Monta(null, x => { f = Cena.Obj("Foco", x.hub, Vector3.zero).AddComponent<FocusPoint>(); f.time = 1; f.focusPos = new Vector3(3, 2, 0); });
		Host.Run(2.5f);
		var cam = c.cam.transform;
		f.StartFocus();
		Host.Run(0.8f);
		Assert.True(c.gm.boundCamera.focusing);
		Assert.True(Vector2.Distance(cam.position, new Vector2(3, 2)) < 0.5f, cam.position.ToString());
		Assert.False(c.target.activeSelf); Assert.False(c.gm.mainCanvasGraphicRaycast.enabled);
		Host.Run(0.5f);
		Assert.False(c.gm.boundCamera.focusing);
		Assert.Equal(new Vector3(0, 0, -10), cam.position);
		Assert.True(c.target.activeSelf); Assert.True(c.gm.mainCanvasGraphicRaycast.enabled); Assert.True(Control(c));
		f.StartFocus();                                          // once: not again
		Host.Run(0.5f);
		Assert.False(c.gm.boundCamera.focusing);

		// This focus has no time limit: 3 seconds pass and it lasts until the Focus(false) call.
		c.gm.events.StartCoroutine(c.gm.events.Focus(true, new Vector3(-2, -1, -10)));   // held until Focus(false)
		Host.Run(3);
		Assert.True(Vector2.Distance(cam.position, new Vector2(-2, -1)) < 0.05f, cam.position.ToString());
		c.gm.events.StartCoroutine(c.gm.events.Focus(false, Vector3.zero));
		Host.Run(0.2f);
		Assert.Equal(new Vector3(0, 0, -10), cam.position);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ZoomKeepsTheCanvasWidthAndStepsOut()
	{
		var c = Cena.Monta();
		Host.Run(2.5f);
		var b = c.gm.boundCamera;
		// The size scales by 1920 / Screen.width: 4 × 1920 / 1440 = 5.333 and 4 × 1920 / 2560 = 3,
		// keeping the world width shown.
		Assert.Equal(4, b.CalcRatioZoom(4), 3);
		Screen.width = 1440;                                     // narrower than the canvas: a wider view, the same width
		Assert.Equal(5.3333f, b.CalcRatioZoom(4), 3);
		Screen.width = 2560;                                     // wider: closer
		Assert.Equal(3, b.CalcRatioZoom(4), 3);
		Screen.width = 1920;
		b.StartCoroutine(b.ChangeZoom(5));                       // out: step by step, then there
		Host.Run(1);
		// Partway at one second, between 4.3 and 4.7, so the size moves gradually rather than
		// jumping.
		Assert.InRange(c.gm.cam.orthographicSize, 4.3f, 4.7f);
		Host.Run(1.5f);
		Assert.Equal(5, c.gm.cam.orthographicSize);
		b.StartCoroutine(b.ChangeZoom(3));                       // in: step by step too
		Host.Run(1);
		Assert.InRange(c.gm.cam.orthographicSize, 4.3f, 4.7f);
		Host.Run(3.5f);
		Assert.Equal(3, c.gm.cam.orthographicSize);
	}

	[Fact]
	public void TheCharacterButtonSwapsTimoAndClariceAtTheSameSpot()
	{
		var c = Cena.Monta();
		Host.Run(2.5f);
		Assert.False(c.clarice.activeSelf);
		Tap(c, new Vector3(-2, 1, 0));
		Host.Run(2);
		var lugar = c.timo.transform.position;
		Switch(c, c.btClarice, "TimoToClarice");
		Assert.Same(c.clarice, c.gm.activatedPlayer);
		Assert.False(c.timo.activeSelf); Assert.True(c.clarice.activeSelf);
		Assert.Equal(lugar, c.clarice.transform.position);
		RectTransform rtT = c.btTimo.GetComponent<RectTransform>(), rtC = c.btClarice.GetComponent<RectTransform>();
		// The active player's portrait goes to staticBtMaiorUI at full scale, the other to
		// staticBtMenorUI at 0.8.
		Assert.Equal(GameMaster.staticBtMaiorUI, rtC.anchoredPosition); Assert.Equal(Vector3.one, rtC.localScale);
		Assert.Equal(GameMaster.staticBtMenorUI, rtT.anchoredPosition); Assert.Equal(0.8f, rtT.localScale.x, 3);
		Assert.True(Control(c));
		Tap(c, new Vector3(1, -1, 0));
		Host.Run(2);
		Assert.True(Vector2.Distance(c.clarice.transform.position, new Vector2(1, -1)) < 0.3f);
		Assert.Equal(lugar, c.timo.transform.position);

		lugar = c.clarice.transform.position;
		// Tapping the Clarice portrait again while she is active swaps back to Timo, who appears
		// where she stood.
		Switch(c, c.btClarice, "ClariceToTimo");
		Assert.Same(c.timo, c.gm.activatedPlayer);
		Assert.True(c.timo.activeSelf); Assert.False(c.clarice.activeSelf);
		Assert.Equal(lugar, c.timo.transform.position);
		Assert.Equal(GameMaster.staticBtMaiorUI, rtT.anchoredPosition); Assert.Equal(GameMaster.staticBtMenorUI, rtC.anchoredPosition);
		Tap(c, new Vector3(-3, 0, 0));
		Host.Run(2);
		Assert.True(Vector2.Distance(c.timo.transform.position, new Vector2(-3, 0)) < 0.3f);
		Assert.Equal(lugar, c.clarice.transform.position);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ClaricesPassageHoldsTimoBackAndJumpsHerOver()
	{
		ClariceJumpTrigger j = null;
		var c = Cena.Monta(null, x => j = Passagem(x));
		Host.Run(2.5f);
		var bloco = j.transform.GetChild(0);
		Tap(c, new Vector3(3, 0, 0));
		Host.Run(4);
		// The block's left face is at x = -0.25, so Timo stops short of it.
		Assert.InRange(c.timo.transform.position.x, -1, -0.3f);
		Assert.True(bloco.gameObject.activeSelf);
		Tap(c, new Vector3(-3, 0, 0));
		Host.Run(3);

		Switch(c, c.btClarice, "TimoToClarice");
		var anim = Anim(c.clarice);
		bool saltou = false, pousou = false;
		Tap(c, new Vector3(3, 0, 0));
		Run(4, () =>
		{
			// The checks run only on the first frame the jump flag is seen.
			if (anim.GetBool("jump") && !saltou)
			{
				saltou = true;
				Assert.False(bloco.gameObject.activeSelf); Assert.False(c.gm.changeCharacter.enabled); Assert.False(Control(c));
				// She comes from the left, so with xPos set she lands at x = 2 facing 180, as in
				// the Theory below.
				Assert.Equal(new Vector2(2, 0), (Vector2)j.destinationPos.position);
				Assert.Equal(180, anim.GetFloat("direction"));
				Assert.Contains(c.clarice.GetComponent<PlayerController>().audioScript.efeitos[4], Host.Played);
				Tap(c.btTimo); Tap(c.btClarice); // either portrait: no switch during the jump
				Assert.Same(c.clarice, c.gm.activatedPlayer);
			}
			// The landing state is played by hand once endJump is set; control stays off until
			// Idle is played.
			if (anim.GetBool("endJump") && !pousou) { pousou = true; anim.Play("PousoJump", 1); }
		});
		Assert.True(saltou); Assert.True(pousou);
		Assert.True(Vector2.Distance(c.clarice.transform.position, new Vector2(2, 0)) < 0.05f);
		Assert.True(bloco.gameObject.activeSelf); Assert.True(c.gm.changeCharacter.enabled);
		Assert.False(Control(c));                                // still landing
		anim.Play("Idle", 1);
		Host.Run(0.2f);
		Assert.True(Control(c));
		// canMove is false after landing, although the tap was at (3,0) and she stands at (2,0).
		Assert.False(c.clarice.GetComponent<AILerp_Modify>().canMove);
		Assert.Empty(Host.Errors);
	}

	// where she lands and which way she faces, from where she comes (toTarget: from the padlock to her) and the axis flags
	[Theory]
	[InlineData(true, false, 0.5f, 0.9f, -2, 0, 360)]     // xPos: from the right (front) to the left
	[InlineData(true, false, -0.5f, 0.9f, 2, 0, 180)]     // xPos: from the left (back) to the right
	[InlineData(false, true, 0.9f, 0.3f, 0, -1.75f, 90)]  // yPos: from above (top) down
	[InlineData(false, true, 0.9f, -0.3f, 0, 1.75f, 270)] // yPos: from below (bottom) up
	[InlineData(false, false, 0.9f, 0.3f, -2, 0, 360)]    // no flag: the larger axis
	[InlineData(false, false, 0.3f, -0.9f, 0, 1.75f, 270)]
	public void ClariceJumpsAcrossThePadlockFromTheSideSheComes(bool xPos, bool yPos, float dx, float dy, float x, float y, float dir)
	{
		ClariceJumpTrigger j = null;
		var c = Cena.Monta(null, k => j = Passagem(k, xPos, yPos));
		Host.Run(2.5f);
		Switch(c, c.btClarice, "TimoToClarice");
		// With xPos, dx = 0.5 puts her on the right, so she lands at (-2,0) facing 360; with no
		// flag (0.3,-0.9) uses the larger y axis and lands at (0,1.75) facing 270.
		j.DetermineDirection(new Vector3(dx, dy, 0), c.clarice);
		Assert.Equal(new Vector2(x, y), (Vector2)j.destinationPos.position);
		Assert.Equal(new Vector2(x, y), (Vector2)c.target.transform.position);
		var anim = Anim(c.clarice);
		Assert.Equal(dir, anim.GetFloat("direction"));
		// Directions below 90 or above 270 expect a negative x scale, all others a positive one.
		Assert.Equal(dir < 90 || dir > 270 ? -1 : 1, Mathf.Sign(c.clarice.transform.localScale.x));   // straight up or down: as she was
		Assert.True(anim.GetBool("jump")); Assert.True(c.clarice.GetComponent<AILerp_Modify>().canMove);
	}
}
