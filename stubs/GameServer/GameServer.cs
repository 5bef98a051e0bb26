// Stand-in for the game's server (no game rules): answers each act from data/acts/<act>.json, encrypted as the client decrypts; serves the asset list and bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class GameServer
{
	public int Port;
	public string Url;
	public readonly List<string> Requests = new List<string>();
	// where the answers that the player's own requests set (the guide step) are kept from run to run; null: in memory only
	public string StateDir;
	readonly string dataDir, assetsDir;
	readonly byte[] key;
	readonly HashSet<string> encrypted;
	readonly Dictionary<string, string> answers = new Dictionary<string, string>();
	HttpListener listener;

	// assetsDir: the client's Assets folder (DATA/key.bytes, StreamingAssets); default: found above dataDir or the working directory
	public GameServer(string dataDir, int port = 0, string assetsDir = null)
	{
		this.dataDir = Path.GetFullPath(dataDir);
		this.assetsDir = assetsDir ?? FindAssets(this.dataDir) ?? FindAssets(Directory.GetCurrentDirectory());
		key = File.ReadAllBytes(Path.Combine(this.assetsDir, "Resources", "DATA", "key.bytes"));
		encrypted = new HashSet<string>(File.ReadAllLines(Path.Combine(this.dataDir, "encrypted-acts.txt")).Select(l => l.Trim()));
		if (port == 0) {
			TcpListener t = new TcpListener(IPAddress.Loopback, 0);
			t.Start();
			port = ((IPEndPoint)t.LocalEndpoint).Port;
			t.Stop();
		}
		Port = port;
		Url = "http://127.0.0.1:" + port;
	}

	static string FindAssets(string dir)
	{
		for (; dir != null; dir = Path.GetDirectoryName(dir))
			if (File.Exists(Path.Combine(dir, "Assets", "Resources", "DATA", "key.bytes")))
				return Path.Combine(dir, "Assets");
		return null;
	}

	// A test's own answer (the whole envelope) for an act; null removes it.
	public void SetAnswer(string act, string json)
	{
		lock (answers) {
			if (json == null)
				answers.Remove(act);
			else
				answers[act] = json;
		}
	}

	public void Start()
	{
		listener = new HttpListener();
		listener.Prefixes.Add(Url + "/");
		listener.Start();
		new Thread(Loop) { IsBackground = true }.Start();
	}

	public void Stop()
	{
		listener.Close();
	}

	void Loop()
	{
		while (true) {
			HttpListenerContext ctx;
			try {
				ctx = listener.GetContext();
			} catch (Exception) {
				return;
			}
			try {
				Handle(ctx);
			} catch (Exception e) {
				Console.Error.WriteLine("GameServer: " + e);
				ctx.Response.StatusCode = 500;
			}
			ctx.Response.Close();
		}
	}

	void Handle(HttpListenerContext ctx)
	{
		string act = ctx.Request.QueryString["act"];
		string path = ctx.Request.Url.AbsolutePath;
		byte[] body = null;
		if (act != null) {
			string form = new StreamReader(ctx.Request.InputStream).ReadToEnd();
			string p = form.Split('&').Where(f => f.StartsWith("params=")).Select(f => f.Substring(7)).FirstOrDefault() ?? "";
			string q = DecodeParams(p), user = path.Trim('/');
			Log((act + " " + q).TrimEnd());
			string json;
			lock (answers) {
				// a region url's path names a second player: data/<path>/acts over data/acts; the guide step it sets is kept
				if (act == "User.SetGuideStep") {
					string step = "{\"ret\":0,\"msg\":\"\",\"data\":" + q.Substring(q.IndexOf("guideStep=") + 10) + "}";
					answers[Path.Combine(user, "User.GetGuideStep")] = step;
					if (StateDir != null) {
						Directory.CreateDirectory(Path.Combine(StateDir, user));
						File.WriteAllText(Path.Combine(StateDir, user, "User.GetGuideStep.json"), step);
					}
				}
				answers.TryGetValue(Path.Combine(user, act), out json);
			}
			string kept = StateDir == null ? null : Path.Combine(StateDir, user, act + ".json");
			if (json == null && kept != null && File.Exists(kept))
				json = File.ReadAllText(kept);
			string file = Path.Combine(dataDir, user, "acts", act + ".json");
			if (!File.Exists(file))
				file = Path.Combine(dataDir, "acts", act + ".json");
			if (json == null && File.Exists(file))
				json = File.ReadAllText(file);
			if (json == null) {
				Console.Error.WriteLine("GameServer: unknown act " + act);
				json = "{\"ret\":-1,\"msg\":\"unknown act\",\"data\":null}";
			}
			body = encrypted.Contains(act) ? Encrypt(json) : Encoding.UTF8.GetBytes(json);
		} else {
			Log("GET " + path);
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (name == "AssetInfoList.txt")
				body = File.ReadAllBytes(Path.Combine(dataDir, "bundle", name));
			else if (name.EndsWith(".unity3d")) {
				string b = Path.Combine(assetsDir, "StreamingAssets", name);
				if (!Directory.Exists(b) && !File.Exists(b))
					b = Path.Combine(dataDir, "bundle", name);
				if (Directory.Exists(b)) {
					MemoryStream ms = new MemoryStream();
					ZipFile.CreateFromDirectory(b, ms);
					body = ms.ToArray();
				} else if (File.Exists(b))
					body = File.ReadAllBytes(b);
			}
		}
		if (body == null) {
			Console.Error.WriteLine("GameServer: not found " + ctx.Request.Url);
			ctx.Response.StatusCode = 404;
			return;
		}
		ctx.Response.ContentLength64 = body.Length;
		ctx.Response.OutputStream.Write(body, 0, body.Length);
	}

	void Log(string line)
	{
		lock (Requests)
			Requests.Add(line);
	}

	static string Rot47(string s)
	{
		char[] c = s.ToCharArray();
		for (int i = 0; i < c.Length; i++)
			if (c[i] >= 33 && c[i] <= 126)
				c[i] = (char)(33 + (c[i] - 33 + 47) % 94);
		return new string(c);
	}

	// reply: XOR(UTF-8(ROT47(json)), key); non-ASCII is written as \uXXXX so that the XORed bytes stay one char each
	byte[] Encrypt(string json)
	{
		StringBuilder sb = new StringBuilder();
		foreach (char c in json)
			sb.Append(c < 128 ? c.ToString() : string.Format("\\u{0:x4}", (int)c));
		byte[] b = Encoding.UTF8.GetBytes(Rot47(sb.ToString()));
		for (int i = 0; i < b.Length; i++)
			b[i] ^= key[i % key.Length];
		return b;
	}

	// params: form-unescape, URI-unescape, Base64, XOR of the first n bytes where n is the text's char count, un-ROT47
	string DecodeParams(string p)
	{
		if (p.Length == 0)
			return "";
		byte[] e = Convert.FromBase64String(Uri.UnescapeDataString(WebUtility.UrlDecode(p)));
		for (int n = e.Length; ; n--) {
			byte[] b = (byte[])e.Clone();
			for (int i = 0; i < n; i++)
				b[i] ^= key[i % key.Length];
			string s = Encoding.UTF8.GetString(b);
			if (n == 0 || s.Length == n && s.IndexOf('\uFFFD') < 0)
				return Rot47(s);
		}
	}
}
