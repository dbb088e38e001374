// Part of the plain stand-in of the Unity engine: UI, video, scene management, event systems and social platforms,
// as property holders with the state that the game reads back.

namespace UnityEngine.UI
{
	public partial class Graphic : Behaviour { public Color color { get; set; } = Color.white; public Material material { get; set; } }
	public partial class Text : Graphic { public string text { get; set; } = ""; public Font font { get; set; } }
	public partial class Image : Graphic { public float fillAmount { get; set; } = 1f; }
	public partial class RawImage : Graphic { }
	public partial class ScrollRect : Behaviour { public float verticalNormalizedPosition { get; set; } }
}

namespace UnityEngine.Video
{
	public enum VideoAudioOutputMode { AudioSource }
	public enum VideoRenderMode { CameraNearPlane }
	/// <summary>No video content is here: a video plays for one frame, then reaches its end.</summary>
	public partial class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);
		public event EventHandler loopPointReached;
		int startFrame = -1;
		public string url { get; set; }
		public VideoRenderMode renderMode { get; set; }
		public VideoAudioOutputMode audioOutputMode { get; set; }
		public void SetTargetAudioSource(ushort track, AudioSource source) { }
		public void Play()
		{
			if (startFrame < 0) EngineLoop.ticks.Add(Tick);
			startFrame = Time.frameCount;
		}
		bool Tick()
		{
			if (destroyed || Time.frameCount - startFrame < 1) return !destroyed;
			startFrame = -1;
			loopPointReached?.Invoke(this);
			return false;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	// named by a using in src, nothing of it is used
	public static partial class SceneManager { }
}

namespace UnityEngine.EventSystems
{
	// named by a using in src, nothing of it is used
	public partial class EventSystem : Behaviour { }
}

namespace UnityEngine.SocialPlatforms
{
	// named by a using in src, nothing of it is used
	public interface IAchievement { }
}
