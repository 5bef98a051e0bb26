// Stand-in for Unity's display, audio, animation, particle, mesh and physics types (headless engine): value holders, simple camera math.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Renderers, meshes, textures, audio and particles only hold values. Animation timing is
	/// measured against Time.time, and cameras project points with plain perspective or
	/// orthographic math from their transform and the screen size.
	/// </summary>
	public class Renderer : Component
	{
		/// <summary>
		/// Here the getter returns the shared material itself, while Unity's renderer.material
		/// hands back a per-renderer copy.
		/// </summary>
		public Material material { get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; } set { sharedMaterials = new Material[] { value }; } }
		public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
		public Material[] sharedMaterials = new Material[0];
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public sealed class LineRenderer : Renderer
	{
		public void SetVertexCount(int count) { }
		public void SetPosition(int index, Vector3 position) { }
	}
	public sealed class TrailRenderer : Renderer { public float time; }

	public sealed class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public sealed class Mesh : Object
	{
		public Mesh() { }
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
	}

	public class Material : Object
	{
		Dictionary<string, object> m_props = new Dictionary<string, object>();
		public Shader shader;
		internal Material() { }
		public Material(Material source) { m_name = source.name; shader = source.shader; m_props = new Dictionary<string, object>(source.m_props); }
		public Material(Shader shader) { this.shader = shader; m_name = shader != null ? shader.name : ""; }
		T Get<T>(string n, T d) { object v; return m_props.TryGetValue(n, out v) && v is T ? (T)v : d; }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public float GetFloat(string n) { return Get(n, 0f); }
		public void SetFloat(string n, float v) { m_props[n] = v; }
		public Vector4 GetVector(string n) { return Get(n, Vector4.zero); }
		public void SetVector(string n, Vector4 v) { m_props[n] = v; }
		Texture GetTexture(string n) { return Get<Texture>(n, null); }
		void SetTexture(string n, Texture v) { m_props[n] = v; }
	}

	public sealed class Shader : Object
	{
		internal Shader() { }
		/// <summary>
		/// Any name gives a new shader here, while Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { Shader s = new Shader(); s.m_name = name; return s; }
	}

	public class Texture : Object { }
	public sealed class Texture2D : Texture
	{
		internal Texture2D() { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { }
		public void Apply() { }
		public void ReadPixels(Rect source, int destX, int destY) { }
	}
	public sealed class RenderTexture : Texture
	{
		internal RenderTexture() { }
		public void Release() { }
		public void DiscardContents() { }
	}

	public sealed class Font : Object { }

	public sealed class AudioClip : Object
	{
		internal AudioClip() { }
		public float length;
		public int frequency = 44100;
	}
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop, playOnAwake = true;
		public void Play() { }
		public void Play(ulong delay) { }
		public void Stop() { }
	}

	public sealed class AnimationClip : Object
	{
		public AnimationClip() { }
		public float length { get; set; }
	}
	public sealed class AnimationState
	{
		internal float m_start = -1f;
		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public bool enabled { get; set; }
		/// <summary>
		/// A state counts as playing only until one clip length has passed at its speed. Wrap modes
		/// are not modelled, so a clip that Unity would loop stops here.
		/// </summary>
		internal bool Playing { get { return enabled && (Time.time - m_start) * Math.Abs(speed) < length; } }
	}
	public sealed class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public AnimationClip[] m_Animations = new AnimationClip[0];
		[NonSerialized] List<AnimationState> m_states;

		List<AnimationState> States
		{
			get
			{
				if (m_states != null) return m_states;
				m_states = new List<AnimationState>();
				foreach (AnimationClip c in m_Animations) if (c != null) AddClip(c, c.name);
				if (clip != null && this[clip.name] == null) AddClip(clip, clip.name);
				return m_states;
			}
		}
		public AnimationState this[string name] { get { return States.Find(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }
		void AddClip(AnimationClip c, string newName)
		{
			AnimationState s = this[newName];
			if (s == null) { s = new AnimationState { name = newName }; States.Add(s); }
			s.clip = c;
		}
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			foreach (AnimationState o in States) o.enabled = false;
			s.enabled = true;
			s.m_start = Time.time;
			s.time = 0f;
			return true;
		}
		/// <summary>
		/// The switch is instant here, while Unity fades over a default 0.3 seconds.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }
		public AnimationState PlayQueued(string animation, QueueMode queue)
		{
			AnimationState s = this[animation];
			if (s == null) return null;
			float start = Time.time;
			if (queue == QueueMode.CompleteOthers)
				foreach (AnimationState o in States) if (o != s && o.Playing) start = Math.Max(start, o.m_start + o.length / Math.Max(Math.Abs(o.speed), 1e-6f));
			s.enabled = true;
			s.m_start = start;
			return s;
		}
		public void Stop() { foreach (AnimationState s in States) s.enabled = false; }
	}

	public sealed class ParticleSystem : Component
	{
		public float startSize = 1f, startSpeed = 5f;
		public void Play() { }
		public void Stop() { }
		public void Clear() { }
	}

	public class Camera : Behaviour
	{
		public float fov = 60f, orthographicSize = 5f, nearClipPlane = 0.3f;
		public bool orthographic;
		public int cullingMask = -1;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture;
		float aspect { get { return pixelWidth / pixelHeight; } }
		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }

		static IEnumerable<Camera> Enabled()
		{
			foreach (Camera c in FindObjectsOfType(typeof(Camera))) if (c.enabled && !c.m_destroyed) yield return c;
		}
		public static Camera main { get { foreach (Camera c in Enabled()) if (c.m_go.tag == "MainCamera") return c; return null; } }
		public static Camera[] allCameras { get { return new List<Camera>(Enabled()).ToArray(); } }

		Vector3 ToView(Vector3 p) { return Quaternion.Inverse(transform.rotation) * (p - transform.position); }
		Vector3 FromView(Vector3 v) { return transform.position + transform.rotation * v; }
		float HalfH(float z) { return orthographic ? orthographicSize : Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad) * z; }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 v = ToView(p);
			float h = HalfH(v.z), w = h * aspect;
			return new Vector3(h != 0f ? (v.x / w + 1f) * 0.5f : 0.5f, h != 0f ? (v.y / h + 1f) * 0.5f : 0.5f, v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			float h = HalfH(p.z), w = h * aspect;
			return FromView(new Vector3((p.x * 2f - 1f) * w, (p.y * 2f - 1f) * h, p.z));
		}
		Vector3 ViewportToScreenPoint(Vector3 p) { Rect r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
		Vector3 ScreenToViewportPoint(Vector3 p) { Rect r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		Ray ViewportPointToRay(Vector3 p)
		{
			if (orthographic) return new Ray(ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
			return new Ray(transform.position, ViewportToWorldPoint(new Vector3(p.x, p.y, 1f)) - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
	}
	public class BoxCollider : Collider { public Vector3 center, size = Vector3.one; }

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class Physics
	{
		/// <summary>
		/// This always misses, while Unity tests the ray against the scene's colliders.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
	}
}
