// Part of the plain stand-in of the Unity engine: renderers, audio, animation, particles, colliders, camera, input and 2D physics.
// Renderers, audio and animation are property holders keeping the state that the game reads back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Material.HasProperty here always returns true whatever the name, unlike Unity, which answers
	/// false for a property the shader does not have.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }

	public partial class Sprite : Object { }
	public partial class RenderTexture : Object { }
	public partial class AudioClip : Object { }
	public partial class Font : Object { public Material material { get; } = new Material(); }
	public partial class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public void SetFloat(string n, float f) { props[n] = f; }
		public float GetFloat(string n) { return props.TryGetValue(n, out object o) ? (float)o : 0f; }
		public bool HasProperty(string n) { return true; }
	}
	public partial class RuntimeAnimatorController : Object { }

	public partial class Renderer : Component
	{
		Material mat;
		public bool enabled { get; set; } = true;
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		public Material material { get => mat ?? (mat = new Material()); set => mat = value; }
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.Scale(transform.lossyScale, Vector3.one));
	}
	public partial class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public override Bounds bounds => sprite == null ? new Bounds(transform.position, Vector3.zero) : base.bounds;
	}
	public partial class MeshRenderer : Renderer { }
	public partial class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public Font font { get; set; }
	}

	public partial class AudioSource : Behaviour
	{
		float started = -1f;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		/// <summary>A clip with no content plays for one frame and ends; a looping one plays until stopped.</summary>
		public bool isPlaying => started >= 0f && (loop || Time.frameCount <= (int)started + 1);
		public void Play() { started = Time.frameCount; }
		public void Stop() { started = -1f; }
		public void Pause() { started = -1f; }
	}

	public partial struct AnimatorStateInfo
	{
		internal float time;
		public float normalizedTime => time;
	}
	public partial class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		string state; float stateStart;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { state = stateName; stateStart = Time.time - normalizedTime; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo { time = state == null ? 0f : Time.time - stateStart + 1f }; }
		public void SetInteger(string name, int v) { parameters[name] = v; }
		public void SetFloat(string name, float v) { parameters[name] = v; }
		public void SetFloat(string name, float v, float dampTime, float deltaTime) { float c = GetFloat(name); parameters[name] = dampTime <= 0f ? v : c + (v - c) * Mathf.Clamp01(deltaTime / dampTime); }
		public float GetFloat(string name) { return parameters.TryGetValue(name, out object o) && o is float f ? f : 0f; }
	}

	public partial class ParticleSystem : Component
	{
		public Color startColor { get; set; } = Color.white;
		public float emissionRate { get; set; }
		/// <summary>
		/// Play and Stop do nothing here; Unity starts and stops the particle emission.
		/// </summary>
		public void Play() { }
		public void Stop() { }
	}

	// the legacy particle animator: five colour keys over a particle's life
	public partial class ParticleAnimator : Component { public Color[] colorAnimation { get; set; } = new Color[5]; }

	/// <summary>2D colliders: hit tests against their world bounds.</summary>
	public partial class Collider2D : Behaviour
	{
		internal virtual Vector2 LocalSize => Vector2.one;
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector2 size = LocalSize;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0f));
			}
		}
	}
	public partial class BoxCollider2D : Collider2D { public Vector2 size { get; set; } = Vector2.one; internal override Vector2 LocalSize => size; }
	public partial class CircleCollider2D : Collider2D { }

	public partial struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Transform transform => collider == null ? null : collider.transform;
		public float distance { get; internal set; }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static partial class Physics2D
	{
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return RaycastAll(origin, direction, float.PositiveInfinity).FirstOrDefault(); }
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end) { return RaycastAll(start, end - start, Vector2.Distance(start, end)); }
		static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
		{
			var hits = new List<RaycastHit2D>();
			Vector2 d = direction.normalized;
			foreach (Collider2D c in EngineLoop.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled))
			{
				float? t = Enter(c.bounds, origin, d);
				if (t.HasValue && t.Value <= distance) hits.Add(new RaycastHit2D { collider = c, distance = t.Value });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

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


	/// <summary>An orthographic camera: screen points map to the world through its position and size.</summary>
	public partial class Camera : Behaviour
	{
		static Camera mainCamera;
		public static Camera main
		{
			get => mainCamera ? mainCamera : (mainCamera = EngineLoop.LiveObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null));
			internal set => mainCamera = value;
		}
		/// <summary>
		/// Camera mapping here always uses this fixed half-height; Unity reads the camera's own
		/// orthographic size and projection.
		/// </summary>
		const float h = 540f; // the orthographic size: half the game's 1920 × 1080 view in world units
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float w = h * Screen.width / Screen.height;
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x / Screen.width * 2f - 1f) * w, c.y + (p.y / Screen.height * 2f - 1f) * h, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			float w = h * Screen.width / Screen.height;
			Vector3 c = transform.position;
			return new Vector3(((p.x - c.x) / w + 1f) / 2f * Screen.width, ((p.y - c.y) / h + 1f) / 2f * Screen.height, p.z - c.z);
		}
	}

	/// <summary>Mouse and buttons whose state a test or the Player sets; "Down" and "Up" last one frame; axes rest at 0.</summary>
	public static partial class Input
	{
		static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
		public static Vector3 mousePosition { get; set; }

		/// <summary>Stand-in only: press or release a mouse button (0, 1...), or a named button.</summary>
		public static void Set(string control, bool pressed)
		{
			if (pressed && held.Add(control)) down.Add(control);
			if (!pressed && held.Remove(control)) up.Add(control);
		}
		public static void SetMouseButton(int button, bool pressed) { Set("mouse" + button, pressed); }
		internal static void EndFrame() { down.Clear(); up.Clear(); }
		internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); mousePosition = Vector3.zero; }

		public static bool GetMouseButton(int b) { return held.Contains("mouse" + b); }
		public static bool GetMouseButtonDown(int b) { return down.Contains("mouse" + b); }
		public static bool GetMouseButtonUp(int b) { return up.Contains("mouse" + b); }
		public static bool GetButtonDown(string n) { return down.Contains(n); }
		public static bool GetButtonUp(string n) { return up.Contains(n); }
		/// <summary>
		/// Axes always read 0 in this stub; Unity returns the configured input axis value.
		/// </summary>
		public static float GetAxis(string n) { return 0f; }
	}

	public static partial class QualitySettings { public static int vSyncCount { get; set; } }
	// a curve set on a prefab; the game only holds it
	public partial class AnimationCurve { }
}
