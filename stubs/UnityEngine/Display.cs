// Stand-in for Unity's display, audio, animation, particle, mesh and physics types (headless engine): value holders, simple camera math.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		public Material sharedMaterial { get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; } set { sharedMaterials = new Material[] { value }; } }
		public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
		public Material[] sharedMaterials = new Material[0];
		public bool castShadows, receiveShadows;
		public int sortingOrder;
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
	public sealed class ParticleRenderer : Renderer { }
	public sealed class ParticleSystemRenderer : Renderer { }
	public sealed class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		public void SetVertexCount(int count) { }
		public void SetPosition(int index, Vector3 position) { }
		public void SetWidth(float start, float end) { }
		public void SetColors(Color start, Color end) { }
	}
	public sealed class TrailRenderer : Renderer
	{
		public float time, startWidth, endWidth;
		public bool autodestruct;
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public sealed class Mesh : Object
	{
		public Mesh() { }
		public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0], uv2 = new Vector2[0];
		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];
		public Color32[] colors32 = new Color32[0];
		public Bounds bounds;
		public int vertexCount { get { return vertices.Length; } }
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
		public void RecalculateBounds() { }
		public void RecalculateNormals() { }
		public void MarkDynamic() { }
	}

	public class Material : Object
	{
		Dictionary<string, object> m_props = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue;
		internal Material() { }
		public Material(Material source) { m_name = source.name; shader = source.shader; renderQueue = source.renderQueue; m_props = new Dictionary<string, object>(source.m_props); }
		public Material(Shader shader) { this.shader = shader; m_name = shader != null ? shader.name : ""; }
		public Material(string contents) { }
		T Get<T>(string n, T d) { object v; return m_props.TryGetValue(n, out v) && v is T ? (T)v : d; }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Vector2 mainTextureOffset { get { return Get("_MainTex_ST_O", Vector2.zero); } set { m_props["_MainTex_ST_O"] = value; } }
		public Vector2 mainTextureScale { get { return Get("_MainTex_ST_S", Vector2.one); } set { m_props["_MainTex_ST_S"] = value; } }
		public bool HasProperty(string n) { return m_props.ContainsKey(n); }
		public float GetFloat(string n) { return Get(n, 0f); }
		public void SetFloat(string n, float v) { m_props[n] = v; }
		public int GetInt(string n) { return (int)Get(n, 0f); }
		public void SetInt(string n, int v) { m_props[n] = (float)v; }
		public Vector4 GetVector(string n) { return Get(n, Vector4.zero); }
		public void SetVector(string n, Vector4 v) { m_props[n] = v; }
		public Color GetColor(string n) { return Get(n, Color.white); }
		public void SetColor(string n, Color v) { m_props[n] = v; }
		public Texture GetTexture(string n) { return Get<Texture>(n, null); }
		public void SetTexture(string n, Texture v) { m_props[n] = v; }
		public void SetTextureOffset(string n, Vector2 v) { m_props[n + "_O"] = v; }
		public void SetTextureScale(string n, Vector2 v) { m_props[n + "_S"] = v; }
		public void CopyPropertiesFromMaterial(Material m) { m_props = new Dictionary<string, object>(m.m_props); }
	}

	public sealed class Shader : Object
	{
		internal Shader() { }
		public static Shader Find(string name) { Shader s = new Shader(); s.m_name = name; return s; }
		public static int PropertyToID(string name) { return name.GetHashCode(); }
	}

	public class Texture : Object
	{
		internal int m_w = 1, m_h = 1;
		public int width { get { return m_w; } set { m_w = value; } }
		public int height { get { return m_h; } set { m_h = value; } }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; }
	}
	public sealed class Texture2D : Texture
	{
		internal Texture2D() { }
		public Texture2D(int width, int height) { m_w = width; m_h = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { m_w = width; m_h = height; this.format = format; }
		public TextureFormat format { get; private set; }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void SetPixel(int x, int y, Color c) { }
		public Color GetPixel(int x, int y) { return Color.clear; }
		public Color GetPixelBilinear(float u, float v) { return Color.clear; }
		public Color[] GetPixels() { return new Color[m_w * m_h]; }
		public void SetPixels(Color[] c) { }
		public bool Resize(int w, int h) { m_w = w; m_h = h; return true; }
		public bool LoadImage(byte[] data) { return true; }
		public byte[] EncodeToPNG() { return new byte[0]; }
		public static Texture2D whiteTexture { get { return new Texture2D(4, 4); } }
		public static Texture2D blackTexture { get { return new Texture2D(4, 4); } }
	}
	public sealed class RenderTexture : Texture
	{
		internal RenderTexture() { }
		public RenderTexture(int width, int height, int depth) { m_w = width; m_h = height; }
		public static RenderTexture active { get; set; }
		public bool Create() { return true; }
		public void Release() { }
		public void DiscardContents() { }
		public bool IsCreated() { return true; }
	}

	public sealed class Font : Object
	{
		public Material material;
		public bool dynamic { get { return true; } }
		public void RequestCharactersInTexture(string characters) { }
		public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
	}

	public sealed class AudioClip : Object
	{
		internal AudioClip() { }
		public float length;
		public int frequency = 44100, channels = 1, samples;
		public bool isReadyToPlay { get { return true; } }
	}
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, time;
		public bool loop, mute, playOnAwake = true, ignoreListenerVolume;
		public bool isPlaying { get { return false; } }
		public void Play() { }
		public void Play(ulong delay) { }
		public void Stop() { }
		public void Pause() { }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		public static void PlayClipAtPoint(AudioClip c, Vector3 p) { }
		public static void PlayClipAtPoint(AudioClip c, Vector3 p, float v) { }
	}
	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public sealed class AnimationClip : Object
	{
		public AnimationClip() { }
		public float length { get; set; }
		public float frameRate { get; set; } = 30f;
		public WrapMode wrapMode { get; set; }
	}
	public sealed class AnimationState
	{
		internal float m_start = -1f, m_stopTime;
		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
		public bool enabled { get; set; }
		public float weight { get; set; }
		public WrapMode wrapMode { get; set; }
		public int layer { get; set; }
		internal bool Playing
		{
			get
			{
				if (!enabled) return false;
				if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever) return true;
				return (Time.time - m_start) * Math.Abs(speed) < length;
			}
		}
	}
	public sealed class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public AnimationClip[] m_Animations = new AnimationClip[0];
		public bool playAutomatically = true, animatePhysics;
		public WrapMode wrapMode;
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
		public int GetClipCount() { return States.Count; }
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s != null ? s.clip : null; }
		public void AddClip(AnimationClip c, string newName)
		{
			AnimationState s = this[newName];
			if (s == null) { s = new AnimationState { name = newName, wrapMode = wrapMode }; States.Add(s); }
			s.clip = c;
		}
		public void RemoveClip(string name) { States.RemoveAll(s => s.name == name); }
		public bool isPlaying { get { return States.Exists(s => s.Playing); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.Playing; }
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			foreach (AnimationState o in States) o.enabled = false;
			s.enabled = true;
			s.m_start = Time.time;
			s.time = 0f;
			return true;
		}
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation); }
		public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers); }
		public AnimationState PlayQueued(string animation, QueueMode queue)
		{
			AnimationState s = this[animation];
			if (s == null) return null;
			float start = Time.time;
			if (queue == QueueMode.CompleteOthers)
				foreach (AnimationState o in States) if (o != s && o.Playing && o.wrapMode != WrapMode.Loop) start = Math.Max(start, o.m_start + o.length / Math.Max(Math.Abs(o.speed), 1e-6f));
			s.enabled = true;
			s.m_start = start;
			return s;
		}
		public void Stop() { foreach (AnimationState s in States) s.enabled = false; }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) s.enabled = false; }
		public void Sample() { }
		public void Rewind() { foreach (AnimationState s in States) s.time = 0f; }
		public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0f; }
		public void Blend(string animation) { }
		public void Blend(string animation, float targetWeight, float fadeLength) { }
	}

	public sealed class ParticleSystem : Component
	{
		public float startSize = 1f, startSpeed = 5f, startLifetime = 5f, startDelay, duration = 5f, playbackSpeed = 1f, emissionRate = 10f, startRotation;
		public Color startColor = Color.white;
		public bool loop = true, playOnAwake = true, enableEmission = true;
		[NonSerialized] bool m_playing;
		public bool isPlaying { get { return m_playing; } }
		public bool isStopped { get { return !m_playing; } }
		public bool isPaused { get { return false; } }
		public int particleCount { get { return 0; } }
		public float time { get; set; }
		public void Play() { m_playing = true; }
		public void Play(bool withChildren) { m_playing = true; }
		public void Stop() { m_playing = false; }
		public void Stop(bool withChildren) { m_playing = false; }
		public void Pause() { }
		public void Pause(bool withChildren) { }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Simulate(float t) { }
		public void Emit(int count) { }
	}

	public sealed class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f, range = 10f;
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, orthographicSize = 5f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
		public bool orthographic;
		public int cullingMask = -1;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = Color.black;
		public RenderTexture targetTexture;
		public bool useOcclusionCulling;
		public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
		public float aspect { get { return pixelWidth / pixelHeight; } set { } }
		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }

		static IEnumerable<Camera> Enabled()
		{
			foreach (GameObject go in EngineHost.s_scene.ToArray())
				if (!go.m_destroyed && go.activeInHierarchy)
					foreach (Component c in go.m_components) if (c is Camera && ((Camera)c).enabled && !c.m_destroyed) yield return (Camera)c;
		}
		public static Camera main { get { foreach (Camera c in Enabled()) if (c.tag == "MainCamera") return c; return null; } }
		public static Camera current { get { return null; } }
		public static Camera[] allCameras { get { return new List<Camera>(Enabled()).ToArray(); } }
		public static int allCamerasCount { get { return allCameras.Length; } }

		Vector3 ToView(Vector3 p) { return Quaternion.Inverse(transform.rotation) * (p - transform.position); }
		Vector3 FromView(Vector3 v) { return transform.position + transform.rotation * v; }
		float HalfH(float z) { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z; }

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
		public Vector3 ViewportToScreenPoint(Vector3 p) { Rect r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
		public Vector3 ScreenToViewportPoint(Vector3 p) { Rect r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Ray ViewportPointToRay(Vector3 p)
		{
			if (orthographic) return new Ray(ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
			return new Ray(transform.position, ViewportToWorldPoint(new Vector3(p.x, p.y, 1f)) - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
		public void Render() { }
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
	}
	public class BoxCollider : Collider { public Vector3 center, size = Vector3.one; }
	public class SphereCollider : Collider { public Vector3 center; public float radius = 0.5f; }
	public class CapsuleCollider : Collider { public Vector3 center; public float radius = 0.5f, height = 2f; }
	public class MeshCollider : Collider { public Mesh sharedMesh; }
	public class Rigidbody : Component
	{
		public bool isKinematic, useGravity = true;
		public Vector3 velocity;
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int IgnoreRaycastLayer = 4;
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, float distance) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; }
		public static Matrix4x4 matrix { get; set; }
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawWireCube(Vector3 c, Vector3 s) { }
		public static void DrawCube(Vector3 c, Vector3 s) { }
		public static void DrawSphere(Vector3 c, float r) { }
		public static void DrawWireSphere(Vector3 c, float r) { }
	}
}
