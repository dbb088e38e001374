// Part of the plain stand-in of the Unity engine: UI, video, scene management, event systems and social platforms,
// as property holders with the state that the game reads back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class RectTransform : Transform { public Vector2 anchoredPosition { get; set; } public Vector2 sizeDelta { get; set; } }
	public partial class Canvas : Behaviour { public int sortingOrder { get; set; } }
	public partial class CanvasGroup : Behaviour { public float alpha { get; set; } = 1f; public bool interactable { get; set; } = true; public bool blocksRaycasts { get; set; } = true; }
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public class UnityEvent
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.Remove(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
	}
	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke(T0 arg) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;
	public partial class Graphic : Behaviour { public Color color { get; set; } = Color.white; public Material material { get; set; } public bool raycastTarget { get; set; } = true; public RectTransform rectTransform => transform as RectTransform; }
	public partial class MaskableGraphic : Graphic { }
	public partial class Text : MaskableGraphic { public string text { get; set; } = ""; public Font font { get; set; } public int fontSize { get; set; } public TextAnchor alignment { get; set; } }
	public enum ImageType { Simple, Sliced, Tiled, Filled }
	public partial class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1f;
		public bool preserveAspect { get; set; }
		public Image.Type type { get; set; }
		public enum Type { Simple, Sliced, Tiled, Filled }
	}
	public partial class RawImage : MaskableGraphic { public Texture texture { get; set; } }
	public partial class Selectable : Behaviour { public bool interactable { get; set; } = true; }
	public partial class Button : Selectable { public class ButtonClickedEvent : UnityEvent { } public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent(); }
	public partial class Toggle : Selectable { public class ToggleEvent : UnityEvent<bool> { } public ToggleEvent onValueChanged { get; } = new ToggleEvent(); bool on; public bool isOn { get => on; set { if (on != value) { on = value; onValueChanged.Invoke(value); } } } }
	public partial class Slider : Selectable { public class SliderEvent : UnityEvent<float> { } public SliderEvent onValueChanged { get; } = new SliderEvent(); float v; public float minValue { get; set; } public float maxValue { get; set; } = 1f; public float value { get => v; set { float c = Mathf.Clamp(value, minValue, maxValue); if (c != v) { v = c; onValueChanged.Invoke(c); } } } }
	public partial class ScrollRect : Behaviour { public Vector2 normalizedPosition { get; set; } public float verticalNormalizedPosition { get; set; } public float horizontalNormalizedPosition { get; set; } public RectTransform content { get; set; } public Vector2 velocity { get; set; } }
}

namespace UnityEngine.Video
{
	public partial class VideoClip : Object { public double length { get; set; } }
	public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }
	public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
	public enum VideoAspectRatio { NoScaling, FitVertically, FitHorizontally, FitInside, FitOutside, Stretch }
	/// <summary>A video with no content plays for one frame and ends.</summary>
	public partial class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);
		public event EventHandler loopPointReached;
		public event EventHandler prepareCompleted;
		int startFrame = -1;
		bool ended;
		public VideoClip clip { get; set; }
		public string url { get; set; }
		public bool isLooping { get; set; }
		public bool playOnAwake { get; set; }
		public bool isPrepared { get; private set; }
		public bool waitForFirstFrame { get; set; }
		public bool skipOnDrop { get; set; }
		public Camera targetCamera { get; set; }
		public RenderTexture targetTexture { get; set; }
		public VideoRenderMode renderMode { get; set; }
		public VideoAspectRatio aspectRatio { get; set; }
		public float targetCameraAlpha { get; set; } = 1f;
		public double time => startFrame < 0 ? 0 : (Time.frameCount - startFrame) * EngineLoop.FixedStep;
		public ulong frame => startFrame < 0 ? 0 : (ulong)(Time.frameCount - startFrame);
		public ulong frameCount => clip == null ? 1 : (ulong)Math.Max(1, clip.length / EngineLoop.FixedStep);
		public bool isPlaying => startFrame >= 0 && !ended;
		// each frame: at the clip's end the loop point is reached; a looping video starts over
		bool Tick()
		{
			if (destroyed || startFrame < 0) return false;
			if (Time.frameCount - startFrame < (long)frameCount) return true;
			loopPointReached?.Invoke(this);
			if (isLooping && startFrame >= 0) { startFrame = Time.frameCount; return true; }
			ended = true;
			return false;
		}
		public VideoAudioOutputMode audioOutputMode { get; set; }
		public void SetTargetAudioSource(ushort track, AudioSource source) { }
		public void Prepare() { isPrepared = true; prepareCompleted?.Invoke(this); }
		public void Play() { if (!isPrepared) Prepare(); if (startFrame < 0 || ended) EngineLoop.ticks.Add(Tick); startFrame = Time.frameCount; ended = false; }
		public void Pause() { }
		public void Stop() { startFrame = -1; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }
	public partial struct Scene { public string name { get; internal set; } public int buildIndex { get; internal set; } public bool IsValid() { return true; } }
	public static partial class SceneManager
	{
		static Scene active = new Scene { name = "main", buildIndex = 0 };
		public static Scene GetActiveScene() { return active; }
		public static void LoadScene(string name) { active = new Scene { name = name }; }
		public static void LoadScene(int index) { active = new Scene { name = index.ToString(), buildIndex = index }; }
		public static AsyncOperation LoadSceneAsync(string name) { LoadScene(name); return new AsyncOperation(); }
	}
}

namespace UnityEngine.EventSystems
{
	public partial class EventSystem : Behaviour { public static EventSystem current { get; set; } public bool IsPointerOverGameObject() { return false; } public GameObject currentSelectedGameObject { get; private set; } public void SetSelectedGameObject(GameObject g) { currentSelectedGameObject = g; } }
	public partial class BaseEventData { }
	public partial class PointerEventData : BaseEventData { public Vector2 position { get; set; } }
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser { bool authenticated { get; } string userName { get; } string id { get; } }
	public interface IAchievement { string id { get; set; } double percentCompleted { get; set; } }
}
