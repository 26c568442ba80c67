using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The engine and the game keep static state: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One offline start-up of the example per test process (DockyardAdSettings initializes once a
/// process), kept in a temporary data folder; tests then play the one running game.
/// </summary>
public static class GameHost
{
	public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	static bool s_started;

	/// <summary>A local address where nothing listens, so the start-up goes the offline way.</summary>
	public static string ClosedUrl()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return "http://127.0.0.1:" + port + "/";
	}

	public static GameManager Start()
	{
		if (!s_started)
		{
			s_started = true;
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
			Program.Start(ClosedUrl());
			for (int i = 0; i < 600 && Camera.main.GetComponent<GameManager>() == null; i++) EngineHost.Step();
			EngineHost.Run(2);
		}
		return GameManager.Instance;
	}

	/// <summary>What the game printed while the action ran.</summary>
	public static string Log(Action action)
	{
		TextWriter old = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { action(); }
		finally { Console.SetOut(old); }
		return log.ToString();
	}
}
