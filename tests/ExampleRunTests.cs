/*
 * Each check launches the example as a separate dotnet process, with a chosen data folder and a
 * typed command script, and reads its printed status. Tests chain runs: coordinates taken from one
 * run's output with At become tap commands in the next, longer script. Reusing one data folder
 * across launches carries saved settings from one launch to the next. Every launch passes the
 * closed local URL from GameHost, so start-up never reaches a server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The start of the game as a user runs it: the example program, typed commands, its own data folder.</summary>
public class ExampleRunTests
{
	public static string Run(string data, string commands, params string[] args)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
		foreach (string a in args) start.ArgumentList.Add(a);
		start.Environment["GAME_DATA_PATH"] = data;
		using (Process p = Process.Start(start))
		{
			// The appended quit ends the session. Closing the input tells the program no more
			// commands come.
			p.StandardInput.Write(commands + "\nquit\n");
			p.StandardInput.Close();
			// Output is read in full before WaitForExit, so a full output pipe cannot stall the
			// child.
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return output;
		}
	}

	public static string NewData() { return Path.Combine(Path.GetTempPath(), "game-run-" + Guid.NewGuid().ToString("N")); }

	/// <summary>The screen position printed for a button or a hook, as "X Y".</summary>
	public static string At(string status, string what)
	{
		// For "Play (360, 640)" in the status, At returns "360 640", ready to follow "tap ".
		Match m = Regex.Match(status, what + @" \((-?\d+), (-?\d+)\)");
		Assert.True(m.Success, what + " not in: " + status);
		return m.Groups[1].Value + " " + m.Groups[2].Value;
	}

	/// <summary>
	/// Keeps only the last status block; throws if none was printed.
	/// </summary>
	static string Last(string output) { return output.Substring(output.LastIndexOf("state=")); }

	[Fact]
	public void StartsOfflineAndTypedCommandsPlayARunThroughToTheMenuAgain()
	{
		string data = NewData();
		string menu = Run(data, "", "--promo", GameHost.ClosedUrl());
		Assert.Matches("session started[\\s\\S]*Play Games is now the active platform[\\s\\S]*signed in[\\s\\S]*AdColony: configured[\\s\\S]*screen \"Main Menu\"[\\s\\S]*state=MAIN_MENU", menu);
		string playing = Last(Run(data, "tap " + At(menu, "Play") + "\nwait 1", "--promo", GameHost.ClosedUrl()));
		Assert.Contains("state=PLAYING score=0 combo=1", playing);
		string run = Run(data, "tap " + At(menu, "Play") + "\nwait 1\ntap " + At(playing, "point") + "\nwait 2", "--promo", GameHost.ClosedUrl());
		Assert.Contains("state=PLAYING score=1", Last(run));
		string over = Last(Run(data, "tap " + At(menu, "Play") + "\nwait 1\ntap " + At(playing, "point") + "\nwait 8", "--promo", GameHost.ClosedUrl()));
		Assert.Contains("state=GAME_OVER score=1 combo=1 best=1", over);
		Assert.Contains("buttons: Play", over);
	}

	[Fact]
	public void TheSoundChoiceIsKeptAcrossLaunches()
	{
		string data = NewData();
		string first = Run(data, "", "--promo", GameHost.ClosedUrl());
		Assert.Contains("sound=on", first);
		string second = Run(data, "tap abc def\nwait x\ntap " + At(first, "Sound"), "--promo", GameHost.ClosedUrl());
		// Each malformed command is expected to print the usage hint once, and the valid tap after
		// them must still act.
		Assert.Equal(2, Regex.Matches(second, "commands: tap X Y").Count);
		Assert.Contains("sound=off", second);
		Assert.Contains("sound=off", Run(data, "", "--promo", GameHost.ClosedUrl()));
	}
}
