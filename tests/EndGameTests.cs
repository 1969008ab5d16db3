using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EndGameTests
{
	static void Tap(Cena c, float x, float y) => Program.Tap(c.gm.cam.WorldToScreenPoint(new Vector3(x, y, 0)));

	// a saved game at its end (every book open, the keys panel turned to medallions, two caught, music off);
	// the third medallion waits in the pirates' world
	[Fact]
	public void TheThirdMedallionPlaysTheEndingAndANewGameStarts()
	{
		// a fresh temp file holds the saved game, so the test never reads or writes the usual
		// prefs
		string prefs = Path.GetTempFileName();
		try
		{
			// point PlayerPrefs at the temp file before any key is set, so every value below lands
			// in it
			PlayerPrefs.FilePath = prefs;
			for (int i = 0; i < 5; i++) PlayerPrefs.SetInt("_livro_" + i, 1);
			PlayerPrefs.SetInt("_endGame_", 1); PlayerPrefs.SetInt("_uiCntChvs_", 2); PlayerPrefs.SetInt("_qntUIChv_", 0);
			PlayerPrefs.SetFloat("musicVolume", 0);
			GameObject medalhao = null;
			var c = Cena.Monta(prefs, k =>
			{
				medalhao = Cena.Sprite("Medalhao", k.mundo, new Vector3(-3, 0, 0));
				Cena.Box(medalhao, 0.6f, 0.6f, true);
				medalhao.AddComponent<ChaveLivro>();
			});
			// 2.5 s lets the scene start and load the saved game before anything is checked
			Host.Run(2.5f);
			Transform medalhas = c.chavesUI.transform.GetChild(1);
			Assert.True(medalhas.gameObject.activeSelf && c.chavesUI.endGame);
			Program.Tap(new Vector2(1820, 100)); Host.Run(1); // the backpack, the pirates' book
			Program.Tap(new Vector2(1560, 540)); Host.Run(6);
			Assert.Equal(WORLD.Piratas, c.gm.worldNow);
			Tap(c, -2, 0); Host.Run(1.5f);
			Assert.False(medalhao.activeSelf);
			Assert.True(c.gm.events.endGame);
			Assert.Equal(c.chavesUI.catched, medalhas.GetChild(2).GetComponent<Image>().color);
			Host.Run(4); // the focus ends, the ending takes Timo home
			Assert.True(c.gm.events.endGameStarted);
			Assert.Equal(WORLD.Van, c.gm.worldNow);
			var fim = UnityEngine.Object.FindObjectOfType<EndGameRefs>();
			var erros = new List<Exception>();
			// at most 30 * 90 = 2700 frames, and the loop stops as soon as the scene is swapped;
			// errors are copied before each frame, so those raised by the swapping frame itself
			// are left out
			for (int f = 0; f < 30 * 90 && Cena.Atual == c; f++) { erros = new List<Exception>(Host.Errors); Host.Frame(); }
			Assert.Empty(erros);
			Assert.NotSame(c, Cena.Atual);
			// the last frame of the ending, as it was left: both players in place, every panel shown
			Assert.Equal(fim.posClarice.transform.position, c.clarice.transform.position);
			Assert.Equal(fim.posTimo.transform.position, c.timo.transform.position);
			Assert.False(fim.splashScreenScript.activeGO[0].activeSelf); // the beach stays a backdrop, without its buttons
			Assert.True(fim.pnEndGame.alpha == 1 && fim.livroCred2.alpha == 1 && fim.cenaFim.alpha == 1 && fim.objsFim[1].activeSelf);

			// the scene built by the ending; its checks follow after 2.5 s of start-up
			var n = Cena.Atual;
			Host.Run(2.5f);
			// the ending wiped all progress: no book, no end flag, no caught medallion remains
			// saved
			for (int i = 0; i < 5; i++) Assert.False(PlayerPrefs.HasKey("_livro_" + i));
			Assert.False(PlayerPrefs.HasKey("_endGame_") || PlayerPrefs.HasKey("Medalhao_chaveLivro_"));
			// six hub books, only the last one open, as on a first start
			Assert.Equal(new List<bool> { false, false, false, false, false, true }, n.gm.livrosAtivos);
			Assert.True(n.chavesUI.transform.GetChild(0).gameObject.activeSelf);
			Assert.False(n.chavesUI.transform.GetChild(1).gameObject.activeSelf || n.chavesUI.endGame);
			Assert.True(n.livrosHub[4].GetComponent<BoxCollider2D>().enabled);
			Assert.Equal(WORLD.Van, n.gm.worldNow);
			Assert.Equal(new Vector3(-5, 0, 0), n.timo.transform.position);
			// the music setting survives the reset, both in prefs and on the toggle
			Assert.Equal(0, PlayerPrefs.GetFloat("musicVolume", 1));
			Assert.False(n.gm.soundController.musicToggle.isOn);
			Assert.Equal(GameUtils.SafeHashCode("40993"), PlayerPrefs.GetInt("_norvaroTeam_"));
			Assert.DoesNotContain("_livro_", File.ReadAllText(prefs));
			Assert.Empty(Host.Errors);
		}
		finally
		{
			// undo the redirect before the file goes, so later tests do not write to a deleted
			// path
			PlayerPrefs.FilePath = null;
			File.Delete(prefs);
		}
	}

	// the last hub book (worldLivro 0), opened with its 5 keys, turns the keys panel to medallions;
	// medallions count though no key is wanted, and only the third one ends the game
	[Fact]
	public void TheLastBookTurnsKeysToMedallionsAndTheThirdEndsTheGame()
	{
		var c = Cena.Monta(null, k =>
		{
			for (int i = 0; i < 5; i++) PlayerPrefs.SetInt("_livro_" + i, i == 0 ? 0 : 1);
			PlayerPrefs.SetInt("_qntUIChv_", 5); PlayerPrefs.SetInt("_uiCntChvs_", 5);
		});
		Host.Run(2.5f);
		// the paid flag is static; it is switched back off below so other tests start unpaid
		InAppHandler.SetPaidForTests(true); // book 0 needs the full game
		Tap(c, -4, 2); Host.Run(3);
		Tap(c, -4, 3); Host.Run(16);
		Assert.True(c.gm.livrosAtivos[0]);
		Assert.Equal(1, PlayerPrefs.GetInt("_endGame_"));
		Transform medalhas = c.chavesUI.transform.GetChild(1);
		Assert.True(medalhas.gameObject.activeSelf && !c.chavesUI.transform.GetChild(0).gameObject.activeSelf);
		InAppHandler.SetPaidForTests(false);
		for (int i = 0; i < 3; i++)
		{
			Assert.False(c.gm.events.endGame);
			// AddChave is called directly, with no key in the scene to catch; each call must still
			// count and be saved
			Assert.True(ChavesCountUI.AddChave());
			Host.Run(1);
			Assert.Equal(c.chavesUI.catched, medalhas.GetChild(i).GetComponent<Image>().color);
			Assert.Equal(i + 1, PlayerPrefs.GetInt("_uiCntChvs_"));
		}
		Assert.True(c.gm.events.endGame);
		Assert.Empty(Host.Errors);
	}

	// the demo: the first book's key and two of Fantasia's caught already; its start screen fades, the fourth key (the
	// last of Fantasia's three) ends it, its end screen starts again
	[Fact]
	public void TheDemoStartsEndsWithTheFourthKeyAndStartsAgain()
	{
		var c = Cena.Monta(null, k =>
		{
			foreach (var n in new[] { "_livro_4", "_livro_3", "ChaveLivro_chaveLivro_", "ChaveFantasia0_chaveLivro_", "ChaveFantasia1_chaveLivro_" }) PlayerPrefs.SetInt(n, 1);
			PlayerPrefs.SetInt("_qntUIChv_", 3); PlayerPrefs.SetInt("_uiCntChvs_", 2);
			Cena.Demo(k);
		});
		var demo = c.gm.demo;
		Host.Run(2.5f);
		Assert.True(demo.startMenu.activeSelf && !c.gm.cameraFade.enabled);
		// the start screen sits under a fully opaque fade while the fade component is still off
		Assert.Equal(1, c.gm.cameraFade.spriteFade.color.a);
		Program.Tap(new Vector2(960, 540)); Host.Run(5);
		Assert.False(demo.startMenu.activeSelf);
		Assert.Equal(0, c.gm.cameraFade.spriteFade.color.a);
		// the three keys saved before the start are counted
		Assert.Equal(3, c.gm.getChaves);
		Program.Tap(new Vector2(1820, 100)); Host.Run(1);
		Program.Tap(new Vector2(1260, 540)); Host.Run(6); // Fantasia's book
		Assert.False(demo.fimMenu.activeSelf);
		Program.Tap(new Vector2(1635, 270)); Host.Run(4); // its last key
		Assert.Equal(4, c.gm.getChaves);
		Assert.True(demo.fimMenu.activeSelf);
		Host.Run(2);
		Assert.Equal(1, demo.imgEnd.color.a);
		Assert.True(demo.imgEnd.GetComponent<Button>().enabled);
		Program.Tap(new Vector2(960, 540)); Host.Run(0.5f);
		Assert.NotSame(c, Cena.Atual);
		Assert.True(Cena.Atual.gm.demo.startMenu.activeSelf);
		Assert.Empty(Host.Errors);
	}
}
