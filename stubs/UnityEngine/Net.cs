// Stand-in for Unity's WWW, WWWForm, AssetBundle and Caching (headless engine): real HTTP on a background task, file:// from disk, bundles as folders or zips.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
		public byte[] data { get { return Encoding.UTF8.GetBytes(new FormUrlEncodedContent(m_fields).ReadAsStringAsync().Result); } }
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		readonly string m_url;
		readonly Task m_task;
		volatile bool m_done;
		byte[] m_bytes;
		string m_error;
		string m_dir;
		AssetBundle m_bundle;
		internal int m_version = -1;

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			m_url = url;
			lock (EngineHost.s_inFlight) EngineHost.s_inFlight.Add(this);
			m_task = Task.Run(() => Fetch(form));
		}

		static string Rewrite(string url)
		{
			Uri u;
			if (!Uri.TryCreate(url, UriKind.Absolute, out u) || u.IsFile) return url;
			foreach (KeyValuePair<string, string> kv in EngineHost.HostMap)
			{
				bool hit = kv.Key.StartsWith("*.") ? u.Host.EndsWith(kv.Key.Substring(1), StringComparison.OrdinalIgnoreCase) : string.Equals(u.Host, kv.Key, StringComparison.OrdinalIgnoreCase);
				if (hit) return u.Scheme + "://" + kv.Value + u.PathAndQuery;
			}
			return url;
		}

		void Fetch(WWWForm form)
		{
			try
			{
				if (m_url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					string path = Uri.UnescapeDataString(m_url.Substring(7));
					if (Directory.Exists(path)) { m_dir = path; m_bytes = new byte[0]; }
					else if (File.Exists(path)) m_bytes = File.ReadAllBytes(path);
					else m_error = "Couldn't open file " + path;
				}
				else
				{
					string url = Rewrite(m_url);
					HttpResponseMessage r = form == null ? s_http.GetAsync(url).Result : s_http.PostAsync(url, new FormUrlEncodedContent(form.m_fields)).Result;
					m_bytes = r.Content.ReadAsByteArrayAsync().Result;
					if (!r.IsSuccessStatusCode) m_error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				Exception b = e is AggregateException && e.InnerException != null ? e.InnerException : e;
				m_error = b.InnerException != null ? b.InnerException.Message : b.Message;
				m_bytes = new byte[0];
			}
			finally
			{
				m_done = true;
				lock (EngineHost.s_inFlight) EngineHost.s_inFlight.Remove(this);
			}
		}

		internal void Wait() { try { m_task.Wait(TimeSpan.FromSeconds(70)); } catch (AggregateException) { } }

		public string url { get { return m_url; } }
		public bool isDone { get { return m_done; } }
		public float progress { get { return m_done ? 1f : 0f; } }
		public float uploadProgress { get { return m_done ? 1f : 0f; } }
		public string error { get { return m_done ? m_error : null; } }
		public byte[] bytes { get { return m_done ? m_bytes : new byte[0]; } }
		public int bytesDownloaded { get { return bytes.Length; } }
		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}
		public Dictionary<string, string> responseHeaders { get { return new Dictionary<string, string>(); } }
		public Texture2D texture { get { return new Texture2D(2, 2); } }
		public AudioClip audioClip { get { return new AudioClip(); } }
		public AssetBundle assetBundle
		{
			get
			{
				if (!m_done || m_error != null) return null;
				if (m_bundle == null)
				{
					try { m_bundle = m_dir != null ? new AssetBundle(m_dir, null) : new AssetBundle(null, new ZipArchive(new MemoryStream(m_bytes), ZipArchiveMode.Read)); }
					catch (InvalidDataException) { Debug.LogError("The AssetBundle '" + m_url + "' can't be loaded because it is not a bundle"); return null; }
					if (m_version >= 0) Caching.s_cached.Add(m_url + "#" + m_version);
				}
				return m_bundle;
			}
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url) { m_version = version }; }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? "").Replace('+', ' ')); }
		public void Dispose() { }
	}

	public sealed class Caching
	{
		internal static HashSet<string> s_cached = new HashSet<string>();
		public static bool IsVersionCached(string url, int version) { return s_cached.Contains(url + "#" + version); }
		public static bool CleanCache() { s_cached.Clear(); return true; }
		public static bool ready { get { return true; } }
		public static bool enabled { get { return true; } set { } }
	}

	public sealed class AssetBundle : Object
	{
		readonly string m_dir;
		readonly ZipArchive m_zip;
		readonly Dictionary<string, Object> m_cache = new Dictionary<string, Object>();
		readonly List<Object> m_loaded = new List<Object>();

		internal AssetBundle(string dir, ZipArchive zip) { m_dir = dir; m_zip = zip; }

		static string Norm(string p) { return p.Replace('\\', '/').TrimStart('/'); }

		byte[] Read(string root, string rel)
		{
			if (m_dir != null)
			{
				string f = Path.Combine(m_dir, rel);
				return File.Exists(f) ? File.ReadAllBytes(f) : null;
			}
			foreach (ZipArchiveEntry e in m_zip.Entries)
			{
				string n = Norm(e.FullName);
				if (n == rel || n.EndsWith("/" + rel) && n.Substring(0, n.Length - rel.Length - 1).IndexOf('/') < 0 && n.Substring(0, n.Length - rel.Length - 1).EndsWith(".unity3d"))
				{
					using (Stream s = e.Open()) { MemoryStream m = new MemoryStream(); s.CopyTo(m); return m.ToArray(); }
				}
			}
			return null;
		}

		IEnumerable<string> Names()
		{
			if (m_dir != null)
			{
				foreach (string f in Directory.GetFiles(m_dir, "*", SearchOption.AllDirectories)) yield return Norm(Path.GetRelativePath(m_dir, f));
			}
			else
				foreach (ZipArchiveEntry e in m_zip.Entries)
				{
					string n = Norm(e.FullName);
					int s = n.IndexOf('/');
					if (s > 0 && n.Substring(0, s).EndsWith(".unity3d")) n = n.Substring(s + 1);
					if (n.Length > 0 && !n.EndsWith("/")) yield return n;
				}
		}

		public Object Load(string name) { return Load(name, null); }
		public Object Load(string name, Type type)
		{
			if (m_destroyed) return null;
			Object o = Resources.LoadFrom(Read, m_dir ?? "bundle", name, type, m_cache);
			if (o == null)
				foreach (string n in Names())
				{
					string noExt = n.Contains(".") ? n.Substring(0, n.LastIndexOf('.')) : n;
					if (noExt.EndsWith("/" + name)) { o = Resources.LoadFrom(Read, m_dir ?? "bundle", noExt, type, m_cache); if (o != null) break; }
				}
			if (o != null && !m_loaded.Contains(o)) m_loaded.Add(o);
			return o;
		}
		public Object[] LoadAll() { return LoadAll(typeof(Object)); }
		public Object[] LoadAll(Type type)
		{
			List<Object> r = new List<Object>();
			foreach (string n in Names())
			{
				Object o = Load(n.Contains(".") ? n.Substring(0, n.LastIndexOf('.')) : n, type);
				if (o != null && !r.Contains(o)) r.Add(o);
			}
			return r.ToArray();
		}
		public bool Contains(string name) { return Load(name) != null; }
		public Object mainAsset { get { Object[] a = LoadAll(); return a.Length > 0 ? a[0] : null; } }
		public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest { asset = Load(name, type) }; }
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (Object o in m_loaded) o.DestroyNow();
			m_loaded.Clear();
			m_cache.Clear();
			m_destroyed = true;
		}
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}
}
