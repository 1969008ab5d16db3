// Starts the game: builds the scene, runs frames and takes the screen's touches from standard input,
// one command a line (tap X Y, drag X1 Y1 X2 Y2, wait SECONDS; screen pixels, (0,0) bottom-left).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		var a = new List<string>(args);
		// "demo" is taken out wherever it appears, so the first remaining argument is the prefs
		// path, "timo.prefs" if there is none.
		bool demo = a.Remove("demo");
		Cena.Monta(a.Count > 0 ? a[0] : "timo.prefs", demo ? Cena.Demo : Cena.Abertura);
		Host.Run(2.5f);
		Console.WriteLine(Tela(Cena.Atual));
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			var p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (p.Length == 0) continue;
			// too few numbers, or one that is no number: the usage, as for an unknown command
			int n = p[0] == "tap" ? 3 : p[0] == "drag" ? 5 : 2;
			// float.Parse with only a provider also allows Float and AllowThousands, so every
			// token that passes here parses below. For example, "1,000" reads as 1000.
			if (p.Length < n || !Array.TrueForAll(p[1..n], s => float.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _))) p[0] = "?";
			float F(int i) => float.Parse(p[i], CultureInfo.InvariantCulture);
			switch (p[0])
			{
				case "tap": Tap(new Vector2(F(1), F(2))); break;
				case "drag": Drag(new Vector2(F(1), F(2)), new Vector2(F(3), F(4))); break;
				case "wait": Host.Run(F(1)); break;
				// Skips the screen line, so only a command that ran prints one.
				default: Console.WriteLine("? tap X Y | drag X1 Y1 X2 Y2 | wait SECONDS"); continue;
			}
			Console.WriteLine(Tela(Cena.Atual));
		}
	}

	static void Toque(TouchPhase fase, Vector2 pos)
	{
		// Always one finger with id 0, and one frame per call.
		Host.touches = new List<Touch> { new Touch { phase = fase, position = pos, fingerId = 0 } };
		Host.Frame();
	}

	public static void Tap(Vector2 pos)
	{
		Toque(TouchPhase.Began, pos);
		Toque(TouchPhase.Ended, pos);
		// A final frame with no touches, so touchCount reads 0 once the finger is up.
		Host.touches = new List<Touch>();
		Host.Frame();
	}

	public static void Drag(Vector2 de, Vector2 para)
	{
		Toque(TouchPhase.Began, de);
		// Ten Moved frames at 10%, 20% and so on up to 100% of the way, so the last one lands on
		// `para`.
		for (int i = 1; i <= 10; i++) Toque(TouchPhase.Moved, Vector2.Lerp(de, para, i / 10f));
		Toque(TouchPhase.Ended, para);
		Host.touches = new List<Touch>();
		Host.Frame();
	}

	// one line of what the screen shows
	public static string Tela(Cena c)
	{
		var gm = c.gm;
		var p = gm.cam.WorldToScreenPoint(gm.activatedPlayer.transform.position);
		// && binds tighter than ||, so the panel reads "none" when there is no panel, or when it
		// is the splash and the splash is hidden.
		var painel = c.ui.painelStatus == PainelStatus.None || c.ui.painelStatus == PainelStatus.Splashscreen && !c.pnSplash.activeSelf ? "none" : c.ui.painelStatus.ToString();
		// The demo's own screens take precedence over the panel name.
		if (gm.demo) painel = gm.demo.fimMenu.activeSelf ? "DemoFim" : gm.demo.startMenu.activeSelf ? "DemoInicio" : painel;
		return string.Format(CultureInfo.InvariantCulture, "player={0} at=({1:0},{2:0}) world={3} keys={4} books={5} panel={6}",
			gm.activatedPlayer.name, p.x, p.y, gm.worldNow, gm.chavesColetadas.Count, c.ui.pnWorldLivros.activeSelf ? "open" : "closed", painel);
	}
}
