// Part of the plain stand-in of the Unity engine: renderers, audio, animation, particles, colliders, camera, input and 2D physics.
// Renderers, audio and animation are property holders keeping the state that the game reads back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float a, float b) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type t) { } }

	public partial class Sprite : Object
	{
		public Rect rect { get; set; } = new Rect(0, 0, 100, 100);
		public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
		public float pixelsPerUnit { get; set; } = 100f;
		public Texture2D texture { get; set; }
	}
	public partial class Texture : Object { public int width { get; set; } public int height { get; set; } }
	public partial class Texture2D : Texture { }
	public partial class RenderTexture : Texture { }
	public partial class AudioClip : Object { public float length { get; set; } }
	public partial class Font : Object { public Material material { get; set; } = new Material(); }
	public partial class Shader : Object { public static Shader Find(string name) { return new Shader { name = name }; } }
	public partial class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Material() { }
		public Material(Material source) { if (source != null) { shader = source.shader; color = source.color; } }
		public Material(Shader shader) { this.shader = shader; }
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public void SetColor(string n, Color c) { props[n] = c; if (n == "_Color") color = c; }
		public Color GetColor(string n) { return n == "_Color" ? color : props.TryGetValue(n, out object o) ? (Color)o : Color.white; }
		public void SetFloat(string n, float f) { props[n] = f; }
		public float GetFloat(string n) { return props.TryGetValue(n, out object o) ? (float)o : 0f; }
		public void SetInt(string n, int i) { props[n] = (float)i; }
		public void SetTexture(string n, Texture t) { props[n] = t; }
		public void SetVector(string n, Vector4 v) { props[n] = v; }
		public bool HasProperty(string n) { return true; }
	}
	public partial class RuntimeAnimatorController : Object { }
	public partial class AnimationClip : Object { public float length { get; set; } }

	public partial class Renderer : Component
	{
		Material mat;
		public bool enabled { get; set; } = true;
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		public Material material { get => mat ?? (mat = new Material()); set => mat = value; }
		public Material sharedMaterial { get => material; set => material = value; }
		public Material[] materials { get => new[] { material }; set => mat = value.FirstOrDefault(); }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.Scale(transform.lossyScale, Vector3.one));
	}
	public partial class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
		public override Bounds bounds => sprite == null ? new Bounds(transform.position, Vector3.zero) : new Bounds(transform.position, Vector3.Scale(transform.lossyScale, sprite.bounds.size));
	}
	public partial class MeshRenderer : Renderer { }
	public partial class LineRenderer : Renderer { }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public partial class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public Font font { get; set; }
		public int fontSize { get; set; }
		public float characterSize { get; set; } = 1f;
		public float lineSpacing { get; set; } = 1f;
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
		public FontStyle fontStyle { get; set; }
	}

	public partial class AudioListener : Behaviour { public static float volume { get; set; } = 1f; public static bool pause { get; set; } }
	public partial class AudioSource : Behaviour
	{
		float started = -1f;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get; set; }
		/// <summary>A clip with no content plays for one frame and ends; a looping one plays until stopped.</summary>
		public bool isPlaying => started >= 0f && (loop || Time.frameCount <= (int)started + 1 + (clip == null ? 0 : (int)(clip.length / EngineLoop.FixedStep)));
		public void Play() { started = Time.frameCount; }
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		public void Stop() { started = -1f; }
		public void Pause() { started = -1f; }
		public void UnPause() { Play(); }
		public static void PlayClipAtPoint(AudioClip c, Vector3 p) { }
	}

	public partial struct AnimatorStateInfo
	{
		internal string stateName; internal float time;
		public bool IsName(string name) { return stateName == name || (stateName != null && stateName.EndsWith("." + name)); }
		public float normalizedTime => time;
		public float length => 1f;
		public int fullPathHash => stateName == null ? 0 : Animator.StringToHash(stateName);
		public int shortNameHash => fullPathHash;
		public bool loop => false;
	}
	public partial class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		string state; float stateStart;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		public bool isInitialized => runtimeAnimatorController != null;
		public static int StringToHash(string name) { unchecked { int h = 17; foreach (char c in name) h = h * 31 + c; return h; } }
		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { state = stateName; stateStart = Time.time - normalizedTime; }
		public void Play(int hash) { state = hash.ToString(); stateStart = Time.time; }
		public void CrossFade(string stateName, float t) { Play(stateName); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo { stateName = state, time = state == null ? 0f : Time.time - stateStart + 1f }; }
		public void SetTrigger(string name) { parameters[name] = true; }
		public void ResetTrigger(string name) { parameters.Remove(name); }
		public void SetBool(string name, bool v) { parameters[name] = v; }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out object o) && o is bool b && b; }
		public void SetInteger(string name, int v) { parameters[name] = v; }
		public int GetInteger(string name) { return parameters.TryGetValue(name, out object o) && o is int i ? i : 0; }
		public void SetFloat(string name, float v) { parameters[name] = v; }
		public void SetFloat(string name, float v, float dampTime, float deltaTime) { float c = GetFloat(name); parameters[name] = dampTime <= 0f ? v : c + (v - c) * Mathf.Clamp01(deltaTime / dampTime); }
		public float GetFloat(string name) { return parameters.TryGetValue(name, out object o) && o is float f ? f : 0f; }
		public void Rebind() { parameters.Clear(); state = null; }
		public void Update(float dt) { }
	}
	public partial class Animation : Behaviour
	{
		string playing; float started;
		public AnimationClip clip { get; set; }
		public bool isPlaying => playing != null && Time.time - started < (clip == null ? 0f : clip.length) + EngineLoop.FixedStep;
		public bool Play() { playing = clip == null ? "" : clip.name; started = Time.time; return true; }
		public bool Play(string name) { playing = name; started = Time.time; return true; }
		public void Stop() { playing = null; }
		public bool IsPlaying(string name) { return isPlaying && playing == name; }
	}

	public partial class ParticleSystem : Component
	{
		bool playing;
		public bool isPlaying => playing;
		public bool isStopped => !playing;
		public bool loop { get; set; }
		public Color startColor { get; set; } = Color.white;
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 1f;
		public float startLifetime { get; set; } = 1f;
		public float duration { get; set; } = 1f;
		public float emissionRate { get; set; }
		public bool playOnAwake { get; set; }
		public int particleCount => 0;
		public void Play() { playing = true; }
		public void Play(bool withChildren) { playing = true; }
		public void Stop() { playing = false; }
		public void Stop(bool withChildren) { playing = false; }
		public void Pause() { playing = false; }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Emit(int count) { }
		public void Simulate(float t) { }
		public bool IsAlive() { return playing; }
		public bool IsAlive(bool withChildren) { return playing; }
	}

	// the legacy particle animator: five colour keys over a particle's life
	public partial class ParticleAnimator : Component { public Color[] colorAnimation { get; set; } = new Color[5]; }

	/// <summary>2D colliders: hit tests against their world bounds.</summary>
	public partial class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
		public bool isTrigger { get; set; }
		internal virtual Vector2 LocalSize => Vector2.one;
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector2 size = LocalSize;
				return new Bounds(transform.TransformPoint(offset), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0f));
			}
		}
		public bool OverlapPoint(Vector2 point) { Bounds b = bounds; return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y; }
	}
	public partial class BoxCollider2D : Collider2D { public Vector2 size { get; set; } = Vector2.one; internal override Vector2 LocalSize => size; }
	public partial class CircleCollider2D : Collider2D { public float radius { get; set; } = 0.5f; internal override Vector2 LocalSize => new Vector2(radius * 2f, radius * 2f); }
	public partial class PolygonCollider2D : Collider2D { }

	public partial struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Transform transform => collider == null ? null : collider.transform;
		public Vector2 point { get; internal set; }
		public float distance { get; internal set; }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static partial class Physics2D
	{
		static IEnumerable<Collider2D> Colliders(int layerMask)
		{
			return EngineLoop.LiveObjects().Where(g => g.activeInHierarchy && ((1 << g.layer) & layerMask) != 0)
				.SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled);
		}
		public static Collider2D OverlapPoint(Vector2 point) { return OverlapPoint(point, -1); }
		public static Collider2D OverlapPoint(Vector2 point, int layerMask) { return OverlapPointAll(point, layerMask).FirstOrDefault(); }
		public static Collider2D[] OverlapPointAll(Vector2 point) { return OverlapPointAll(point, -1); }
		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask) { return Colliders(layerMask).Where(c => c.OverlapPoint(point)).OrderBy(c => c.transform.position.z).ToArray(); }

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity, -1); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, -1); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault(); }
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
		{
			var hits = new List<RaycastHit2D>();
			Vector2 d = direction.normalized;
			foreach (Collider2D c in Colliders(layerMask))
			{
				float? t = Enter(c.bounds, origin, d);
				if (t.HasValue && t.Value <= distance) hits.Add(new RaycastHit2D { collider = c, distance = t.Value, point = origin + d * t.Value });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end) { return Linecast(start, end, -1); }
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) { return LinecastAll(start, end, layerMask).FirstOrDefault(); }
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end) { return LinecastAll(start, end, -1); }
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask) { return RaycastAll(start, end - start, Vector2.Distance(start, end), layerMask); }

		// slab test of a ray against a collider's world bounds in the xy plane
		static float? Enter(Bounds b, Vector2 o, Vector2 d)
		{
			float tmin = 0f, tmax = float.PositiveInfinity;
			for (int i = 0; i < 2; i++)
			{
				float lo = b.min[i], hi = b.max[i];
				if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < lo || o[i] > hi) return null; continue; }
				float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2));
				if (tmin > tmax) return null;
			}
			return tmin;
		}
	}

	public partial struct LayerMask
	{
		public int value;
		public static int GetMask(params string[] names) { return -1; }
		public static int NameToLayer(string name) { return 0; }
		public static implicit operator int(LayerMask m) { return m.value; }
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	/// <summary>An orthographic camera: screen points map to the world through its position and size.</summary>
	public partial class Camera : Behaviour
	{
		static Camera mainCamera;
		public static Camera main
		{
			get => mainCamera ? mainCamera : (mainCamera = EngineLoop.LiveObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null));
			internal set => mainCamera = value;
		}
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public float aspect => (float)pixelWidth / pixelHeight;
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		public Color backgroundColor { get; set; } = Color.black;
		public CameraClearFlags clearFlags { get; set; }
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public RenderTexture targetTexture { get; set; }
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float h = orthographicSize, w = h * aspect;
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x / pixelWidth * 2f - 1f) * w, c.y + (p.y / pixelHeight * 2f - 1f) * h, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			float h = orthographicSize, w = h * aspect;
			Vector3 c = transform.position;
			return new Vector3(((p.x - c.x) / w + 1f) / 2f * pixelWidth, ((p.y - c.y) / h + 1f) / 2f * pixelHeight, p.z - c.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z)); }
		public Vector3 WorldToViewportPoint(Vector3 p) { Vector3 s = WorldToScreenPoint(p); return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), transform.forward); }
	}
	public partial struct Ray { public Vector3 origin, direction; public Ray(Vector3 o, Vector3 d) { origin = o; direction = d.normalized; } }

	public enum KeyCode { None, Escape, Space, Return, Backspace, Tab, UpArrow, DownArrow, LeftArrow, RightArrow, Mouse0, Mouse1, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }
	/// <summary>Mouse, buttons, axes and keys whose state a test or the Player sets; "Down" and "Up" last one frame.</summary>
	public static partial class Input
	{
		static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition { get; set; }
		public static bool anyKey => held.Count > 0;
		public static bool anyKeyDown => down.Count > 0;
		public static int touchCount => 0;
		public static bool multiTouchEnabled { get; set; }

		/// <summary>Stand-in only: press or release a mouse button (0, 1...), a named button or a KeyCode name.</summary>
		public static void Set(string control, bool pressed)
		{
			if (pressed && held.Add(control)) down.Add(control);
			if (!pressed && held.Remove(control)) up.Add(control);
		}
		public static void SetMouseButton(int button, bool pressed) { Set("mouse" + button, pressed); }
		public static void SetAxis(string name, float value) { axes[name] = value; }
		internal static void EndFrame() { down.Clear(); up.Clear(); }
		internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); axes.Clear(); mousePosition = Vector3.zero; }

		public static bool GetMouseButton(int b) { return held.Contains("mouse" + b); }
		public static bool GetMouseButtonDown(int b) { return down.Contains("mouse" + b); }
		public static bool GetMouseButtonUp(int b) { return up.Contains("mouse" + b); }
		public static bool GetButton(string n) { return held.Contains(n); }
		public static bool GetButtonDown(string n) { return down.Contains(n); }
		public static bool GetButtonUp(string n) { return up.Contains(n); }
		public static bool GetKey(KeyCode k) { return held.Contains(k.ToString()); }
		public static bool GetKeyDown(KeyCode k) { return down.Contains(k.ToString()); }
		public static bool GetKeyUp(KeyCode k) { return up.Contains(k.ToString()); }
		public static bool GetKeyDown(string k) { return down.Contains(k); }
		public static float GetAxis(string n) { return axes.TryGetValue(n, out float v) ? v : 0f; }
		public static float GetAxisRaw(string n) { return GetAxis(n); }
	}

	public static partial class QualitySettings { public static int vSyncCount { get; set; } public static int antiAliasing { get; set; } }
	public static partial class Cursor { public static bool visible { get; set; } = true; }
	public partial class AnimationCurve
	{
		readonly List<Keyframe> keys = new List<Keyframe>();
		public AnimationCurve(params Keyframe[] keys) { this.keys.AddRange(keys.OrderBy(k => k.time)); }
		public Keyframe[] keysArray => keys.ToArray();
		public float Evaluate(float t)
		{
			if (keys.Count == 0) return 0f;
			if (t <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Count; i++)
				if (t <= keys[i].time) return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, t));
			return keys[keys.Count - 1].value;
		}
		public static AnimationCurve Linear(float t0, float v0, float t1, float v1) { return new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1)); }
		public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) { return Linear(t0, v0, t1, v1); }
	}
	public partial struct Keyframe { public float time, value; public Keyframe(float time, float value) { this.time = time; this.value = value; } }
	public static partial class GUI { public static Color color { get; set; } = Color.white; }
}
