/*
 * Runs the example against a local promo server process fed a per-test copy of sample.json. Tests
 * edit that copy to switch the promo off and relaunch the example against it. Dispose stops the
 * server after each test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using static ExampleRunTests;

/// <summary>The online start-up: the example against the promo server stand-in on a free local port.</summary>
public class PromoServerTests : IDisposable
{
	readonly Process m_server;
	readonly string m_url, m_settings;

	public PromoServerTests()
	{
		m_settings = Path.Combine(Path.GetTempPath(), "promo-" + Guid.NewGuid().ToString("N") + ".json");
		// A private copy lets tests rewrite settings without touching the shared sample.
		File.Copy(Path.Combine(AppContext.BaseDirectory, "sample.json"), m_settings);
		// The free port found here is released and then handed to the server.
		m_url = GameHost.ClosedUrl();
		ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "PromoServer.dll"));
		start.ArgumentList.Add(m_settings);
		start.ArgumentList.Add("--port");
		start.ArgumentList.Add(new Uri(m_url).Port.ToString());
		m_server = Process.Start(start);
		// Blocks until the server reports it is listening, so launches never race its start.
		Assert.StartsWith("Promo server listening", m_server.StandardOutput.ReadLine());
	}

	public void Dispose() { m_server.Kill(); m_server.WaitForExit(); }

	string Launch(string data, string commands = "") { return Run(data, commands, "--promo", m_url); }

	[Fact]
	public void FirstLaunchStoresTheServerTimeAndSkipsThePromoThenLaterLaunchesShowIt()
	{
		string data = NewData();
		string first = Launch(data);
		Assert.DoesNotContain("promo:", first);
		Assert.Contains("state=MAIN_MENU", first);
		Assert.Contains("LastPromoView\t1700000000", File.ReadAllText(Path.Combine(data, "PlayerPrefs.txt")));

		string shown = Launch(data, "wait 1");
		Assert.Contains("loading promo: banner", shown);
		// No status line means the promo still covered the menu when the session quit.
		Assert.DoesNotContain("state=", shown);

		string closed = Launch(data, "tap " + At(shown, "close"));
		Assert.DoesNotContain("OpenURL", closed);
		Assert.Contains("state=MAIN_MENU", closed);

		string store = Launch(data, "tap " + At(shown, "banner"));
		Assert.Contains("Application.OpenURL: market://details?id=com.example.promoted", store);
		Assert.Contains("state=MAIN_MENU", store);

		// With the promo marked invalid, a launch on the same data must show none.
		File.WriteAllText(m_settings, File.ReadAllText(m_settings).Replace("\"valid\": true", "\"valid\": false"));
		Assert.DoesNotContain("promo:", Launch(data));
	}

	[Fact]
	public void ServerOrderingsPickTheNetworksAndEveryThirdGameOverShowsAnInterstitial()
	{
		File.WriteAllText(m_settings, File.ReadAllText(m_settings).Replace("\"valid\": true", "\"valid\": false"));
		string data = NewData();
		string menu = Launch(data);
		Assert.Contains("(ADS) Adding admob", menu);
		Assert.DoesNotContain("(ADS) Adding adcolony", menu);
		Assert.DoesNotContain("AdColony: configured", menu);
		Assert.Contains("Admob: showing placeholder banner", menu);

		string playing = Launch(data, "tap " + At(menu, "Play") + "\nwait 1");
		// Takes the y of the hook printed at x 360 in the last status, to tap it in every later
		// run.
		string spawn_hook = "360 " + Regex.Match(playing.Substring(playing.LastIndexOf("state=")), @"point \(360, (\d+)\)").Groups[1].Value;
		string run = "tap " + At(menu, "Play") + "\nwait 1\ntap " + spawn_hook + "\nwait 8\n";
		// The menu is set up at the start and after each game over; the third game over's
		// interstitial comes just before the fourth.
		string[] menus = Regex.Split(Launch(data, run + run + run), "screen \"Main Menu\"");
		// Split gives text before the first menu plus one piece per menu setup: start and three
		// game overs. The interstitial after the third game over lands in menus[3], just before
		// the fourth setup.
		Assert.Equal(5, menus.Length);
		Assert.DoesNotContain("showing placeholder interstitial", menus[1] + menus[2] + menus[4]);
		Assert.Contains("showing placeholder interstitial", menus[3]);
		Assert.Contains("Admob: showing placeholder banner", menus[2]);
	}
}
