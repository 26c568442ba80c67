/*
 * Runs the game from the console: Main reads an optional promo address, Start points the ad
 * settings at it and loads the loading scene, and Play turns each typed line into a tap or a wait
 * on EngineHost. After each accepted command, Status reports the current scene. It describes the
 * loading screen and promo until the game scene's camera carries a GameManager, then lists the
 * game state, hooks, bombs and visible buttons in screen pixels.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using NordeVex.Ads;
using UnityEngine;

/// <summary>
/// The start of the game: does the host's part (the scenes, the frame loop, taps) and reads typed
/// commands: tap X Y (screen pixels), wait SECONDS, quit. After each it prints where the game is.
/// </summary>
public static class Program
{
	/// <summary>Where the promo server stand-in listens by default: this machine.</summary>
	public const string DEFAULT_PROMO = "http://127.0.0.1:8765/";

	public static int Main(string[] args)
	{
		string promo = DEFAULT_PROMO;
		// The loop stops one short of the end, so a trailing "--promo" with no value is ignored,
		// and when the flag appears twice the last value wins.
		for (int i = 0; i + 1 < args.Length; i++) if (args[i] == "--promo") promo = args[i + 1];
		Start(promo);
		Play(Console.In, Console.Out);
		return 0;
	}

	/// <summary>Points the ad settings at the promo server, then loads the loading scene.</summary>
	public static void Start(string promo)
	{
		// Both addresses are set, so test and live ad requests reach the same promo server.
		DockyardAdSettings.URL = promo;
		DockyardAdSettings.TEST_URL = promo;
		// Scenes must be registered before LoadScene looks the loading scene up by name.
		Scenes.Register();
		EngineHost.LoadScene(Scenes.LOADING);
	}

	public static void Play(TextReader input, TextWriter output)
	{
		// Advances one second, as "wait 1" would, so the first status already reflects a running
		// loading scene.
		EngineHost.Run(1);
		output.WriteLine(Status());
		string line;
		while ((line = input.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			if (words[0] == "quit") break;
			float x, y;
			if (words[0] == "tap" && words.Length == 3 && Number(words[1], out x) && Number(words[2], out y))
			{
				EngineHost.Tap(x, y);
				// One step after the tap lets a frame handle it before the status is printed.
				EngineHost.Step();
			}
			else if (words[0] == "wait" && words.Length == 2 && Number(words[1], out x)) EngineHost.Run(x);
			else { output.WriteLine("commands: tap X Y | wait SECONDS | quit"); continue; }
			// Reached only by a valid tap or wait; a bad command prints the usage line and skips
			// the status.
			output.WriteLine(Status());
		}
	}

	/// <summary>
	/// Invariant culture makes "1.5" parse the same under any locale; Float also accepts a sign and
	/// exponent, such as "-2e1".
	/// </summary>
	static bool Number(string word, out float value) { return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value); }

	static string Screen(Vector3 world)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(world);
		// F0 rounds to whole pixels, so (540.4, 960.6) prints as "(540, 961)".
		return string.Format(CultureInfo.InvariantCulture, "({0:F0}, {1:F0})", p.x, p.y);
	}

	public static string Status()
	{
		GameManager gm = GameManager.Instance;
		// Until the game scene's main camera carries a GameManager, the game is reported as
		// loading.
		if (gm == null || Camera.main == null || Camera.main.GetComponent<GameManager>() == null)
		{
			CrossAppPromo promo = UnityEngine.Object.FindObjectOfType<CrossAppPromo>();
			// The promo counts as shown only while its Image is enabled.
			bool shown = promo != null && promo.GetComponent<UnityEngine.UI.Image>().enabled;
			return "loading" + (shown ? string.Format(" promo: banner ({0:F0}, {1:F0}) close ({2:F0}, {3:F0})",
				promo.transform.position.x, promo.transform.position.y, promo.m_close_button.position.x, promo.m_close_button.position.y) : "");
		}
		PlayerController player = gm.m_player;
		List<string> hooks = new List<string>(), bombs = new List<string>(), buttons = new List<string>();
		foreach (HookScript h in UnityEngine.Object.FindObjectsOfType<HookScript>()) hooks.Add(h.m_hook_type.ToString().ToLower() + " " + Screen(h.transform.position));
		foreach (SpikeScript b in UnityEngine.Object.FindObjectsOfType<SpikeScript>()) bombs.Add(Screen(b.transform.position));
		// Buttons slid out of view are left out, because only buttons whose renderer is visible
		// are listed.
		foreach (MenuButton b in UnityEngine.Object.FindObjectsOfType<MenuButton>()) if (b.renderer.isVisible) buttons.Add(b.name + " " + Screen(b.transform.position));
		// RateManager shows and hides the popup together with its collider, so an enabled collider
		// means the popup is up.
		if (gm.m_rate.collider2D.enabled) buttons.Add("Rate " + Screen(gm.m_rate.transform.position));
		return string.Format(CultureInfo.InvariantCulture,
			"state={0} score={1} combo={2} best={3} bestcombo={4} sound={5} player={6} {7}\n  hooks: {8}\n  bombs: {9}\n  buttons: {10}",
			gm.m_state, gm.GetScore(), gm.GetCombo(), (int)gm.m_highscore, (int)gm.m_highcombo, AudioListener.volume > 0 ? "on" : "off",
			Screen(player.transform.position), player.m_state, string.Join("; ", hooks), string.Join("; ", bombs), string.Join("; ", buttons));
	}
}
