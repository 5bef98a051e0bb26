// Stand-in for the Unity player (the host program): builds a scene's root objects from a layout, starts the
// game server stand-in, runs frames, and takes typed commands as the player's touches and eyes.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class PlayerHost
{
	public static readonly string[] Scenes = { "game", "simulator", "tools" };

	public const int DefaultPort = 5180;
	public GameServer Server;
	public string ServerUrl;

	// scene: game, simulator or tools; serverUrl: another server than the stand-in; persistentPath: PlayerPrefs, bat.sv, logs
	// user: a second player, the server stand-in's data/<user>/acts over data/acts (the region url gets the path /<user>)
	public PlayerHost(string scene, string persistentPath, string serverUrl = null, string user = null)
	{
		string root = FindRoot();
		Directory.CreateDirectory(persistentPath);
		EngineHost.Init(Path.Combine(root, "Assets"), persistentPath);
		if (scene == "tools") {
			EngineHost.Platform = RuntimePlatform.WindowsEditor;
			Directory.CreateDirectory(Path.Combine(root, "Assets", "ExtAsset", "DB"));
			Directory.CreateDirectory(Path.Combine(root, "Assets", "Code", "Util", "JsonClasses"));
		}
		if (serverUrl == null) {
			// one port from run to run when it is free: bat.sv belongs to the server's address
			foreach (int port in new[] { DefaultPort, 0 }) {
				Server = new GameServer(Path.Combine(root, "stubs", "GameServer", "data"), port);
				Server.StateDir = Path.Combine(persistentPath, "server");
				try {
					Server.Start();
					break;
				} catch (System.Net.HttpListenerException) {
				}
			}
			serverUrl = Server.Url;
		}
		ServerUrl = serverUrl.TrimEnd('/') + (user == null ? "" : "/" + user);
		EngineHost.HostMap["*.example"] = new Uri(ServerUrl).Authority;
		com.unity3d.player.UnityPlayer.ServerUrl = ServerUrl;
		LoadScene("Scenes/" + char.ToUpper(scene[0]) + scene.Substring(1));
	}

	public static string FindRoot()
	{
		foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			for (string dir = start; dir != null; dir = Path.GetDirectoryName(dir))
				if (File.Exists(Path.Combine(dir, "Game.sln")))
					return dir;
		throw new DirectoryNotFoundException("Game.sln not found above " + AppContext.BaseDirectory);
	}

	// The scene layout's root holds the scene's root objects: instantiated together (all Awake before any Start),
	// then lifted to the top of the scene.
	static void LoadScene(string path)
	{
		GameObject scene = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(path));
		List<Transform> roots = new List<Transform>();
		foreach (Transform t in scene.transform)
			roots.Add(t);
		foreach (Transform t in roots)
			t.parent = null;
		UnityEngine.Object.DestroyImmediate(scene);
	}

	public void Stop()
	{
		if (Server != null)
			Server.Stop();
	}

	void Print(string line)
	{
		Console.WriteLine(line);
	}

	// One typed command; returns false on quit.
	public bool Command(string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#"))
			return true;
		int sp = line.IndexOf(' ');
		string cmd = sp < 0 ? line : line.Substring(0, sp);
		string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
		switch (cmd) {
		case "click":
			GameObject go = Find(arg);
			if (go != null) {
				UICamera.SimulateClick(go);
				EngineHost.RunSeconds(0.2f);
			}
			break;
		case "type":
			int eq = arg.LastIndexOf(" = ");
			GameObject input = Find(eq < 0 ? arg : arg.Substring(0, eq));
			if (input != null)
				input.GetComponent<UIInput>().text = eq < 0 ? "" : arg.Substring(eq + 3);
			break;
		case "press":
			EngineHost.PressGuiButton(arg);
			EngineHost.RunSeconds(0.2f);
			break;
		case "field":
			eq = arg.LastIndexOf(" = ");
			EngineHost.TypeGuiField(eq < 0 ? arg : arg.Substring(0, eq), eq < 0 ? "" : arg.Substring(eq + 3));
			EngineHost.RunSeconds(0.2f);
			break;
		case "drag":
			eq = arg.LastIndexOf(" = ");
			go = Find(arg.Substring(0, eq));
			if (go != null) {
				// the finger moves evenly, one OnDrag a frame, over SECONDS (default 0.5)
				float[] d = Array.ConvertAll(arg.Substring(eq + 3).Split(','), x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture));
				int frames = Math.Max(1, (int)Math.Round((d.Length > 2 ? d[2] : 0.5f) / EngineHost.FixedStep));
				UICamera.SimulatePress(go, true);
				for (int i = 0; i < frames && go != null; i++) {
					EngineHost.RunSeconds(EngineHost.FixedStep);
					UICamera.SimulateDrag(go, new Vector2(d[0] / frames, d[1] / frames));
				}
				EngineHost.RunSeconds(EngineHost.FixedStep);
				if (go != null)
					UICamera.SimulatePress(go, false);
				EngineHost.RunSeconds(0.2f);
			}
			break;
		case "key":
			EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
			EngineHost.RunSeconds(0.2f);
			break;
		case "wait":
			EngineHost.RunSeconds(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
			break;
		case "screen":
			PrintScreen();
			break;
		case "quit":
			return false;
		default:
			Print("? unknown command: " + cmd + " (click PATH, type PATH = TEXT, press TEXT, field LABEL = TEXT, drag PATH = DX,DY[,SECONDS], key NAME, wait SECONDS, screen, quit)");
			break;
		}
		return !EngineHost.QuitRequested;
	}

	// Each segment of PATH names the first active child of that name; NAME#n the n-th (list items from one pool share a name).
	GameObject Find(string path)
	{
		List<Transform> level = new List<Transform>();
		foreach (GameObject root in EngineHost.SceneRoots())
			level.Add(root.transform);
		Transform found = null;
		foreach (string part in path.Split('/')) {
			int h = part.LastIndexOf('#'), n = 1;
			if (h < 0 || !int.TryParse(part.Substring(h + 1), out n)) {
				h = part.Length;
				n = 1;
			}
			string name = part.Substring(0, h);
			found = level.Find(t => t.name == name && t.gameObject.activeInHierarchy && --n == 0);
			if (found == null)
				break;
			level = new List<Transform>();
			foreach (Transform c in found)
				level.Add(c);
		}
		if (found == null)
			Print("! not found or not active: " + path);
		return found == null ? null : found.gameObject;
	}

	public static string PathOf(Transform t)
	{
		string path = t.name;
		for (Transform p = t.parent; p != null; p = p.parent)
			path = p.name + "/" + path;
		return path;
	}

	// Each active label's path and text, then the IMGUI texts of the last frame.
	public void PrintScreen()
	{
		foreach (GameObject root in EngineHost.SceneRoots())
			foreach (UILabel label in root.GetComponentsInChildren<UILabel>())
				if (label.enabled && label.gameObject.activeInHierarchy)
					Print("label " + PathOf(label.transform) + " = " + label.text);
		foreach (string text in EngineHost.GuiTexts)
			Print("gui " + text);
	}

	public static int Main(string[] args)
	{
		string scene = "game", server = null, user = null, data = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--server" && i + 1 < args.Length)
				server = args[++i];
			else if (args[i] == "--data" && i + 1 < args.Length)
				data = args[++i];
			else if (args[i] == "--user" && i + 1 < args.Length)
				user = args[++i];
			else if (Array.IndexOf(Scenes, args[i]) >= 0)
				scene = args[i];
			else {
				Console.Error.WriteLine("usage: Player [game|simulator|tools] [--server URL] [--data DIR] [--user NAME]");
				return 2;
			}
		}
		PlayerHost host = new PlayerHost(scene, data, server, user);
		EngineHost.RunSeconds(1f);
		string line;
		while ((line = Console.ReadLine()) != null && host.Command(line)) {
		}
		host.Stop();
		return 0;
	}
}
