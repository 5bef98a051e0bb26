// Stand-in for Unity's WWW, WWWForm, AssetBundle and Caching (headless engine): real HTTP on a background task, file:// from disk, bundles as folders or zips.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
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
		readonly int m_version;

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form) : this(url, form, -1) { }
		WWW(string url, WWWForm form, int version)
		{
			m_url = url;
			m_version = version;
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
				int sep = m_url.IndexOf("://");
				if (sep < 0 || m_url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) || m_url.StartsWith("jar:", StringComparison.OrdinalIgnoreCase))
				{
					string path = sep < 0 ? m_url : Uri.UnescapeDataString(m_url.Substring(sep + 3));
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
				if (m_version >= 0 && m_error == null) lock (Caching.s_cached) Caching.s_cached.Add(m_url + "#" + m_version);
				m_done = true;
				lock (EngineHost.s_inFlight) EngineHost.s_inFlight.Remove(this);
			}
		}

		internal void Wait() { try { m_task.Wait(TimeSpan.FromSeconds(70)); } catch (AggregateException) { } }

		public string url { get { return m_url; } }
		public bool isDone { get { return m_done; } }
		public string error { get { return m_done ? m_error : null; } }
		public string text
		{
			get
			{
				if (error != null) return null;
				return TextAsset.Utf8(m_done ? m_bytes : new byte[0]);
			}
		}
		public AssetBundle assetBundle
		{
			get
			{
				if (!m_done || m_error != null) return null;
				if (m_bundle == null)
				{
					try { m_bundle = m_dir != null ? new AssetBundle(m_dir, null) : new AssetBundle(null, new ZipArchive(new MemoryStream(m_bytes), ZipArchiveMode.Read)); }
					catch (InvalidDataException) { Debug.LogError("The AssetBundle '" + m_url + "' can't be loaded because it is not a bundle"); return null; }
				}
				return m_bundle;
			}
		}

		/// <summary>
		/// Unity serves a cached version from disk when one exists. This stub always fetches the
		/// URL, and only after a success does it record the url and version in a set that lives for
		/// the process; IsVersionCached reads that set.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, null, version); }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
		/// <summary>
		/// The body is empty in this stub, while Unity's Dispose aborts the request and releases
		/// its data.
		/// </summary>
		public void Dispose() { }
	}

	public sealed class Caching
	{
		internal static HashSet<string> s_cached = new HashSet<string>();
		public static bool IsVersionCached(string url, int version) { lock (s_cached) return s_cached.Contains(url + "#" + version); }
	}

	public sealed class AssetBundle : Object
	{
		readonly string m_dir;
		readonly Dictionary<string, ZipArchiveEntry> m_zip = new Dictionary<string, ZipArchiveEntry>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, Object> m_cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		readonly List<Object> m_loaded = new List<Object>();
		internal static List<AssetBundle> s_open = new List<AssetBundle>();

		// A folder, or a zip archive of the folder's files (at its root or under a "<name>.unity3d/" folder).
		internal AssetBundle(string dir, ZipArchive zip)
		{
			m_dir = dir;
			s_open.Add(this);
			if (zip != null)
				foreach (ZipArchiveEntry e in zip.Entries)
				{
					string n = e.FullName.Replace('\\', '/').TrimStart('/');
					int s = n.IndexOf('/');
					if (s > 0 && n.Substring(0, s).EndsWith(".unity3d")) n = n.Substring(s + 1);
					if (n.Length > 0 && !n.EndsWith("/")) m_zip[n] = e;
				}
		}

		byte[] Read(string root, string rel)
		{
			if (m_dir != null) return Resources.ReadFile(m_dir, rel);
			ZipArchiveEntry e;
			if (!m_zip.TryGetValue(rel, out e)) return null;
			using (Stream s = e.Open()) { MemoryStream m = new MemoryStream(); s.CopyTo(m); return m.ToArray(); }
		}

		IEnumerable<string> Names()
		{
			if (m_dir == null) return m_zip.Keys;
			List<string> r = new List<string>();
			foreach (string f in Directory.GetFiles(m_dir, "*", SearchOption.AllDirectories)) r.Add(Path.GetRelativePath(m_dir, f).Replace('\\', '/'));
			return r;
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
					if (noExt.EndsWith("/" + name, StringComparison.OrdinalIgnoreCase)) { o = Resources.LoadFrom(Read, m_dir ?? "bundle", noExt, type, m_cache); if (o != null) break; }
				}
			if (o != null && !m_loaded.Contains(o)) m_loaded.Add(o);
			return o;
		}
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (Object o in m_loaded) o.DestroyNow();
			m_loaded.Clear();
			m_cache.Clear();
			m_destroyed = true;
			s_open.Remove(this);
		}
	}
}
