/*
 * Checks the menus, the age gate, the store and the sound settings by tapping the scene's buttons
 * and reading panel state, console output and sound sources. Console output goes into log while a
 * test runs, so messages such as the more-games and purchase lines can be asserted, and Dispose
 * puts it back. Responde reads the age gate's spoken digits and types them, so every path through
 * the gate uses the same answer that the gate computed.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// menus, age gate, store and sound settings, through the scene's buttons.
public class MenuTests : IDisposable
{
	/// <summary>
	/// Kept so Dispose can restore the real console after the test swaps in log.
	/// </summary>
	readonly TextWriter stdout = Console.Out;
	readonly StringWriter log = new StringWriter();

	public MenuTests() { Console.SetOut(log); }

	public void Dispose()
	{
		Console.SetOut(stdout);
		// Resets the paid flag and clears the age gate's static events, so a listener or purchase
		// from one test can't carry into the next.
		InAppHandler.SetPaidForTests(false);
		AgeGatePopUp.ageGatePositive.RemoveAllListeners(); AgeGatePopUp.ageGateNegative.RemoveAllListeners();
	}

	static Cena Abre(string prefs = null, Action<Cena> extra = null)
	{
		var c = Cena.Monta(prefs, extra);
		Host.Run(2.5f);
		return c;
	}

	/// <summary>
	/// Takes the PainelMenu child by the enum's integer value, so those children must stay in
	/// PainelStatus order.
	/// </summary>
	static GameObject Painel(Cena c, PainelStatus p) => c.canvas.transform.Find("PainelMenu").GetChild((int)p).gameObject;

	static void Toca(Cena c, GameObject go)
	{
		// A tap on an inactive button would silently hit nothing, so the button is asserted active
		// first, with its name as the message.
		Assert.True(go.activeInHierarchy, go.name);
		// Buttons are projected through the game camera like world objects, so their positions
		// must be visible to it.
		Program.Tap(c.gm.cam.WorldToScreenPoint(go.transform.position));
		Host.Run(0.1f);
	}

	static void Toca(Cena c, PainelStatus p, string botao) => Toca(c, Painel(c, p).transform.Find(botao).gameObject);

	// the player reads the problem's words and types their digits
	static void Responde(Cena c, bool certo = true)
	{
		// Splits a problem like "one, two, three." into words after trimming the final period.
		string[] palavras = c.ageGate.problemText.text.TrimEnd('.').Split(", ");
		// Each word maps to the digit 0 to 9 whose localized word equals it, so the example gives
		// 1, 2, 3; a word with no match makes First throw.
		var digitos = palavras.Select(w => Enumerable.Range(0, 10).First(d => LanguageManager.GetWord(0, d.ToString()) == w)).ToList();
		// The decoded digits must equal the gate's rightAnswer, e.g. "123".
		Assert.Equal(c.ageGate.rightAnswer, string.Concat(digitos));
		// A wrong answer bumps only the first digit, wrapping 9 to 0, so the attempt differs in
		// exactly one digit.
		if (!certo) digitos[0] = (digitos[0] + 1) % 10;
		foreach (int d in digitos) Toca(c, PainelStatus.AgeRestrict, "Bt" + d);
	}

	[Fact]
	public void PauseButtonPausesAndStopsThePlayerCloseResumes()
	{
		var c = Abre();
		int resumes = 0, pauses = 0;
		c.gm.Resume += () => resumes++; c.gm.Pause += () => pauses++;
		// Timo starts walking first, so the pause has motion to stop.
		Program.Tap(c.gm.cam.WorldToScreenPoint(new Vector3(4, -2, 0)));
		Host.Run(0.5f);
		Toca(c, c.btPause.gameObject);
		Assert.Equal(PainelStatus.Pause, c.ui.painelStatus);
		Assert.True(Painel(c, PainelStatus.Pause).activeSelf);
		Vector3 parado = c.timo.transform.position;
		int r = resumes;
		Host.Run(1);
		// While paused Timo moves less than 0.2 units in a second.
		Assert.True(Vector2.Distance(parado, c.timo.transform.position) < 0.2f);
		Assert.Equal(r, resumes);
		// Pause fires repeatedly while the panel is open, over 20 times in a second, while Resume
		// doesn't fire at all.
		Assert.True(pauses > 20);
		Toca(c, PainelStatus.Pause, "BtFechar");
		Assert.False(Painel(c, PainelStatus.Pause).activeSelf);
		Assert.Equal(PainelStatus.None, c.ui.painelStatus);
		Assert.True(resumes > r);
		Program.Tap(c.gm.cam.WorldToScreenPoint(new Vector3(-2, 1, 0)));
		Host.Run(3);
		// After closing, a new tap walks Timo to within 0.3 of the target, so input works again.
		Assert.True(Vector2.Distance(c.timo.transform.position, new Vector2(-2, 1)) < 0.3f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AgeGateRightAnswerOpensMoreGamesAfterASecond()
	{
		var c = Abre();
		Toca(c, c.btPause.gameObject);
		Toca(c, PainelStatus.Pause, "BtMaisJogos");
		Assert.Equal(PainelStatus.AgeRestrict, c.ui.painelStatus);
		// The gate always asks for three digits here.
		Assert.Equal(3, c.ageGate.rightAnswer.Length);
		Responde(c);
		// A right answer turns the input text green.
		Assert.True(c.ageGate.inputText.color.g > 0.5f && c.ageGate.inputText.color.r < 0.1f);
		Host.Run(0.5f);
		// Nothing opens in the first half second; the page opens after a full second.
		Assert.DoesNotContain("more-games", log.ToString());
		Host.Run(0.5f);
		Assert.Contains("more-games page would open", log.ToString());
		Assert.False(Painel(c, PainelStatus.AgeRestrict).activeSelf);
		// After the gate closes, the pause panel it came from is back on screen.
		Assert.True(Painel(c, PainelStatus.Pause).activeSelf);
		Assert.Equal(PainelStatus.Pause, c.ui.painelStatus);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AgeGateWrongAnswerFlashesClearsAndWaits()
	{
		var c = Abre();
		Toca(c, c.btPause.gameObject);
		Toca(c, PainelStatus.Pause, "BtMaisJogos");
		Responde(c, certo: false);
		Color flash = c.ageGate.inputText.color;
		// A wrong answer flashes the input red, with the colour in the message if the check fails.
		Assert.True(flash.r > 0.5f && flash.g < 0.1f, flash.ToString());
		Host.Run(1.5f);
		// 1.5 s later the input is cleared, its colour reset, and the gate stays open for another
		// try.
		Assert.Equal("", c.ageGate.inputText.text);
		Assert.Equal(c.ageGate.defaultColor, c.ageGate.inputText.color);
		Assert.DoesNotContain("more-games", log.ToString());
		Assert.Equal(PainelStatus.AgeRestrict, c.ui.painelStatus);
		Responde(c);
		// 1.1 s covers the one-second wait before the page opens.
		Host.Run(1.1f);
		Assert.Contains("more-games page would open", log.ToString());
	}

	// the game opens on the splash screen: once its logo has faded in, Play starts the game, Buy opens the store on top
	[Theory]
	[InlineData("BtJogar")]
	[InlineData("BtCompra")]
	public void TheSplashStartsTheGameOrOpensTheStore(string botao)
	{
		var c = Abre(extra: Cena.Abertura);
		// The logo has fully faded in after the 2.5 s start, so the splash buttons are live.
		Assert.True(c.pnSplash.activeSelf && c.ui.splashScreen.logoPraia.color.a == 1);
		Toca(c, PainelStatus.Splashscreen, botao);
		Assert.False(c.pnSplash.activeSelf);
		// Buy opens the store over the game; closing it must still leave no panel.
		if (botao == "BtCompra") { Assert.Equal(PainelStatus.Compra, c.ui.painelStatus); Toca(c, PainelStatus.Compra, "BtFechar"); }
		Assert.Equal(PainelStatus.None, c.ui.painelStatus);
		Program.Tap(c.gm.cam.WorldToScreenPoint(new Vector3(-2, 1, 0)));
		Host.Run(3);
		// In both rows the game takes input after the splash.
		Assert.True(Vector2.Distance(c.timo.transform.position, new Vector2(-2, 1)) < 0.3f);
		Assert.Empty(Host.Errors);
	}

	// the X closes the gate (its listeners go with it) and brings back the panel under it: pause, or the store after buy
	[Fact]
	public void TheAgeGatesXBringsBackThePanelUnderIt()
	{
		var c = Abre();
		Toca(c, c.btPause.gameObject);
		Toca(c, PainelStatus.Pause, "BtMaisJogos");
		Toca(c, PainelStatus.AgeRestrict, "BtCancelar");
		Assert.False(Painel(c, PainelStatus.AgeRestrict).activeSelf);
		Assert.True(Painel(c, PainelStatus.Pause).activeSelf);
		// Cancelling from pause returns to pause without resuming the game.
		Assert.Equal(PainelStatus.Pause, c.ui.painelStatus);
		int resumes = 0;
		c.gm.Resume += () => resumes++;
		Host.Run(0.5f);
		// No Resume fires while the pause panel stays up.
		Assert.Equal(0, resumes);
		Toca(c, PainelStatus.Pause, "BtLoja");
		Toca(c, PainelStatus.Compra, "BtComprar");
		// Cancelling from the store's buy returns to the store with no purchase attempted.
		Toca(c, PainelStatus.AgeRestrict, "BtCancelar");
		Assert.False(Painel(c, PainelStatus.AgeRestrict).activeSelf);
		Assert.DoesNotContain("Purchase", log.ToString());
		Toca(c, PainelStatus.Compra, "BtFechar"); // closing the store closes both and the game resumes
		Assert.False(Painel(c, PainelStatus.Pause).activeSelf || Painel(c, PainelStatus.Compra).activeSelf);
		Assert.Equal(PainelStatus.None, c.ui.painelStatus);
		Assert.True(resumes > 0);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BuyingUnpaidFailsLogsTheReasonAndResumes()
	{
		var c = Abre();
		Toca(c, c.btPause.gameObject);
		Toca(c, PainelStatus.Pause, "BtLoja");
		Toca(c, PainelStatus.Compra, "BtComprar");
		Assert.Equal(PainelStatus.AgeRestrict, c.ui.painelStatus);
		int resumes = 0;
		c.gm.Resume += () => resumes++;
		Responde(c);
		Host.Run(1.1f);
		// Without payment the purchase fails with PurchasingUnavailable, logged after the age
		// gate's one-second wait.
		Assert.Contains("Purchase Failed." + UnityEngine.Purchasing.PurchaseFailureReason.PurchasingUnavailable, log.ToString());
		Assert.Equal(PainelStatus.None, c.ui.painelStatus);
		// None of the first five panels, by enum value, is left open.
		Assert.DoesNotContain(Enumerable.Range(0, 5), i => Painel(c, (PainelStatus)i).activeSelf);
		Assert.True(resumes > 0);
		// The buy button on the splash stays, since nothing was bought.
		Assert.True(c.ui.splashScreen.btCompra.activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void RestoreFindsNothing()
	{
		var c = Abre();
		Toca(c, c.btPause.gameObject);
		Toca(c, PainelStatus.Pause, "BtLoja");
		Toca(c, PainelStatus.Compra, "BtRestaurar");
		Assert.Contains("found no purchase", log.ToString());
		Assert.False(c.ui.pnCompraRestaurada.activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PaidStoreHidesTheBuyButtonAndOpensThePaidBook()
	{
		// Book 4 is marked as needing a purchase before the scene starts.
		var c = Abre(extra: k => Cena.Set(k.livrosHub[4], "needBuy", true));
		// Fixed screen points, tapped in the hub, open the store for book 4.
		Program.Tap(new Vector2(1500, 810));
		Host.Run(3);
		Program.Tap(new Vector2(1500, 945));
		Host.Run(0.5f);
		Assert.Equal(PainelStatus.Compra, c.ui.painelStatus);
		// The store shows its second purchase panel, not the first, for a locked book.
		Assert.True(c.ui.pnCompras[1].activeSelf && !c.ui.pnCompras[0].activeSelf);
		Assert.False(c.gm.livrosAtivos[4]);
		// From here purchases succeed, and Dispose turns this back off.
		InAppHandler.SetPaidForTests(true);
		Toca(c, PainelStatus.Compra, "BtComprar");
		Responde(c);
		Host.Run(1.1f);
		Assert.Contains("Purchase Done.", log.ToString());
		// A done purchase hides the splash buy button.
		Assert.False(c.ui.splashScreen.btCompra.activeSelf);
		Assert.Equal(PainelStatus.None, c.ui.painelStatus);
		Program.Tap(new Vector2(1500, 945));
		// Tapping the same point again now opens the book, so after 12 s book 4 is active.
		Host.Run(12);
		Assert.True(c.gm.livrosAtivos[4]);
		Toca(c, c.btPause.gameObject);
		Toca(c, PainelStatus.Pause, "BtLoja");
		Toca(c, PainelStatus.Compra, "BtRestaurar");
		// Restore now finds the purchase and shows its panel.
		Assert.True(c.ui.pnCompraRestaurada.activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SoundTogglesMuteAndComeBackAtTheNextStart()
	{
		string prefs = Path.GetTempFileName();
		// Only the unique path is kept, so the first start has no saved prefs.
		File.Delete(prefs);
		try
		{
			var c = Abre(prefs);
			Assert.True(c.gm.soundController.source.volume > 0.9f);
			Toca(c, c.btPause.gameObject);
			Toca(c, PainelStatus.Pause, "TgMusica");
			Toca(c, PainelStatus.Pause, "TgEfeitos");
			Host.Run(1);
			Assert.False(c.gm.soundController.musicToggle.isOn || c.gm.soundController.sfxToggle.isOn);
			Mudo(c, true);
			// Restarting with the same prefs file must keep both toggles off.
			c = Abre(prefs);
			Assert.False(c.gm.soundController.musicToggle.isOn || c.gm.soundController.sfxToggle.isOn);
			Mudo(c, true);
			Toca(c, c.btPause.gameObject);
			Toca(c, PainelStatus.Pause, "TgMusica");
			Toca(c, PainelStatus.Pause, "TgEfeitos");
			Host.Run(1);
			Mudo(c, false);
			// After toggling back on, a third start brings the sound back.
			c = Abre(prefs);
			Mudo(c, false);
			Assert.True(c.gm.soundController.musicToggle.isOn && c.gm.soundController.sfxToggle.isOn);
			Assert.Empty(Host.Errors);
		}
		finally { File.Delete(prefs); }
	}

	static void Mudo(Cena c, bool mudo)
	{
		var s = c.gm.soundController;
		// Music volume is 0 when muted and 1 otherwise, within 2 decimals.
		Assert.Equal(mudo ? 0 : 1, s.source.volume, 2);
		// Every effect source, including the main one, follows the same 0 or 1.
		Assert.All(s.sourceSFX.Append(s.sourceSFXMain), a => Assert.Equal(mudo ? 0 : 1, a.volume));
		// Timo's and the UI's sources must be in the effects list, or muting wouldn't reach them.
		Assert.Contains(c.timo.GetComponent<AudioSource>(), s.sourceSFX);
		Assert.Contains(c.ui.sfxSourceUI, s.sourceSFX);
	}

	[Fact]
	public void EachWorldPlaysItsMusicAndUiSoundsPlayByIndex()
	{
		// The book 4 pref is set in extra, before the start, so its world can be entered.
		var c = Abre(extra: k => AppPrefs.SetInt("_livro_4", 1));
		var s = c.gm.soundController;
		// The hub plays vanBGM from the start.
		Assert.Equal("vanBGM", s.source.clip.name);
		Assert.True(s.source.isPlaying);
		Program.Tap(new Vector2(1820, 100));
		Host.Run(1);
		// Each UI sound is picked by index: the tap plays sfxAudios[2] and the pause button plays
		// sfxAudios[4].
		Assert.Equal(c.ui.sfxAudios[2], Host.Played.Last());
		// This tap, then 6 s, takes the game into the pirate world, which switches to pirataBGM.
		Program.Tap(new Vector2(1560, 540));
		Host.Run(6);
		Assert.Equal(WORLD.Piratas, c.gm.worldNow);
		Assert.Equal("pirataBGM", s.source.clip.name);
		Assert.True(s.source.isPlaying);
		Toca(c, c.btPause.gameObject);
		Assert.Equal(c.ui.sfxAudios[4], Host.Played.Last());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TutorialShowsItsTextOnceAndRemembersIt()
	{
		var c = Abre();
		var painel = c.canvas.transform.Find("PainelTutorial").gameObject;
		c.gm.events.CallTutorial("txt_game_tutorial_1");
		Assert.True(painel.activeSelf);
		// The panel shows the localized text for the key, not the key itself.
		Assert.Equal(LanguageManager.GetWord(0, "txt_game_tutorial_1"), painel.GetComponentInChildren<Text>().text);
		Assert.NotEqual("txt_game_tutorial_1", painel.GetComponentInChildren<Text>().text);
		Host.Run(5);
		Assert.False(painel.activeSelf);
		// Closing saves the key as 1, so the second call shows nothing.
		Assert.Equal(1, AppPrefs.GetInt("txt_game_tutorial_1"));
		c.gm.events.CallTutorial("txt_game_tutorial_1");
		Host.Run(0.1f);
		Assert.False(painel.activeSelf);
		Assert.Empty(Host.Errors);
	}
}
