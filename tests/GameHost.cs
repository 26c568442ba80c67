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
	/// <summary>What the start-up printed.</summary>
	public static string StartLog;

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
			StartLog = Log(() =>
			{
				Program.Start(ClosedUrl());
				for (int i = 0; i < 600 && Camera.main.GetComponent<GameManager>() == null; i++) EngineHost.Step();
				EngineHost.Run(2);
			});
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

	public static GameManager Game { get { return Start(); } }
	public static PlayerController Player { get { return Start().m_player; } }

	/// <summary>A tap on the screen where the world point shows, and the frame it is read in.</summary>
	public static void TapAt(Vector3 world)
	{
		Vector3 s = Camera.main.WorldToScreenPoint(world);
		EngineHost.Tap(s.x, s.y);
		EngineHost.Step();
	}

	public static void Press<T>() where T : MenuButton { TapAt(UnityEngine.Object.FindObjectOfType<T>().transform.position); }

	/// <summary>Ends a run that is going on (a fall), and waits for the menu to be set up again.</summary>
	public static void ToMenu()
	{
		if (Game.m_state == GameState.PLAYING)
		{
			Player.m_state = PlayerController.PlayerState.FALLING;
			Player.die();
		}
		for (int i = 0; i < 600 && (Game.m_state == GameState.PLAYING || Game.m_state == GameState.PLAYER_DIED); i++) EngineHost.Step();
		EngineHost.Run(1);
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>From the menu, a tap on Play starts a run (the same spawn every time).</summary>
	public static void Play()
	{
		ToMenu();
		UnityEngine.Random.seed = 7;
		Press<PlayButton>();
		EngineHost.Step();
	}

	/// <summary>Places a pooled object at an offset from the player, as SpawnScript does.</summary>
	public static T Place<T>(ObjectPool pool, float dx, float dy) where T : Component
	{
		GameObject go = pool.getObject();
		go.transform.position = Player.transform.position + new Vector3(dx, dy, 0);
		go.transform.rotation = Quaternion.identity;
		go.SetActive(true);
		return go.GetComponent<T>();
	}

	public static ObjectPool HookPool(HookType type)
	{
		SpawnScript spawner = Game.m_spawn_script;
		return type == HookType.POINT ? spawner.m_hook_pool : spawner.m_special_hook_pools[(int)type - 1];
	}

	public static T Hook<T>(HookType type, float dx, float dy) where T : HookScript { return Place<T>(HookPool(type), dx, dy); }

	/// <summary>Taps the hook and runs until the player is no longer grappling (or the time is up).</summary>
	public static void Grapple(HookScript hook, float seconds = 3)
	{
		TapAt(hook.transform.position);
		for (float t = 0; t < seconds && Player.m_state == PlayerController.PlayerState.GRAPPLING; t += 1f / 60) EngineHost.Step();
	}
}
