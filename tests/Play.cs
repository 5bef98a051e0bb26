using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;

// Runs the Player as the README starts it, in its own process (the game's singletons live for one run),
// with typed commands on its standard input; the server stand-in runs here so that a test reads what it got.
public static class Play
{
	public static string Root {
		get { return PlayerHost.FindRoot(); }
	}

	// The database is one instance for the whole test run, and test classes run side by side.
	public static void LoadDatabase()
	{
		lock (typeof(DBManager))
			DBManager.Instance().Initialize(File.ReadAllBytes(Path.Combine(Root, "Assets", "StreamingAssets", "database.unity3d", "db.bytes")));
	}

	public static GameServer NewServer()
	{
		GameServer server = new GameServer(Path.Combine(Root, "stubs", "GameServer", "data"));
		server.Start();
		return server;
	}

	public static string NewDataDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static string Run(GameServer server, string dataDir, string commands, string scene = "game")
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet") {
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
			WorkingDirectory = Root,
		};
		info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
		foreach (string a in new[] { scene, "--server", server.Url, "--data", dataDir })
			info.ArgumentList.Add(a);
		using (Process p = Process.Start(info)) {
			var err = p.StandardError.ReadToEndAsync();
			var output = p.StandardOutput.ReadToEndAsync();
			p.StandardInput.Write(commands.Replace("\r", ""));
			p.StandardInput.Close();
			if (!p.WaitForExit(300000))
				p.Kill(true);
			return output.Result + "\n--- stderr\n" + err.Result;
		}
	}

	// From the main menu (the start's boot commands first), on a fresh server, with one act answered by the test if given.
	public static string FromMenu(string commands, out string[] requests, string dataDir = null, string act = null, string answer = null)
	{
		GameServer server = NewServer();
		if (act != null)
			server.SetAnswer(act, answer);
		string output = Run(server, dataDir ?? NewDataDir(), StartTests.Boot + commands);
		server.Stop();
		lock (server.Requests)
			requests = server.Requests.ToArray();
		return output;
	}

	// In-process use of the game code: the engine reset on the shipped Assets.
	public static void InitEngine()
	{
		EngineHost.Init(Path.Combine(Root, "Assets"), NewDataDir());
	}
}
