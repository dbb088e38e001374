// Part of the plain stand-in of the Unity engine: Time, Debug, Application, Screen, PlayerPrefs (a real store saved to a file), Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static partial class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }
		/// <summary>
		/// Always 0.02 with no setter in this stub; Unity starts at the same default but lets the
		/// game assign a different fixed step.
		/// </summary>
		public static float fixedDeltaTime => 0.02f;
		internal static float fixedTime;
		internal static void Advance(float step) { frameCount++; deltaTime = step; time += step; }
		internal static void Reset() { time = deltaTime = fixedTime = 0f; frameCount = 0; }
	}

	public static partial class Debug
	{
		public static void Log(object message) { EngineLoop.Write(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { EngineLoop.Write("Warning: " + message); }
		public static void LogError(object message) { EngineLoop.Write("Error: " + message); }
		/// <summary>
		/// The context object is dropped here; Unity uses it to link the logged message to that
		/// object in the editor.
		/// </summary>
		public static void LogError(object message, Object context) { LogError(message); }
		public static void Break() { }
	}

	public enum SystemLanguage { English }
	public enum NetworkReachability { NotReachable }

	public static partial class Application
	{
		/// <summary>
		/// Both values are fixed in this stub, unlike Unity, which reports the operating system's
		/// language and the device's actual network state.
		/// </summary>
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
		public static bool isPlaying => true;
		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		// no other scene is here to load
		public static void LoadLevel(string name) { Debug.Log("Application.LoadLevel " + name); }
		public static void Quit() { Debug.Log("Application.Quit"); }
	}

	public static partial class Screen
	{
		public static int width => 1280;
		public static int height => 720;
	}


	/// <summary>A real key-value store, saved to the file at FilePath by Save() and read back at start.</summary>
	public static partial class PlayerPrefs
	{
		static string path = Path.Combine(Path.GetTempPath(), "unity-standin-playerprefs.txt");
		static Dictionary<string, string> values;
		public static string FilePath { get => path; set { path = value; Reload(); } }
		static Dictionary<string, string> Store { get { if (values == null) Reload(); return values; } }

		internal static void Reload()
		{
			values = new Dictionary<string, string>();
			if (!File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
			}
		}
		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllLines(path, Store.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
		}
		public static bool HasKey(string key) { return Store.ContainsKey(key); }
		public static void DeleteKey(string key) { Store.Remove(key); }
		public static void DeleteAll() { Store.Clear(); }
		public static void SetString(string key, string value) { Store[key] = value; }
		public static string GetString(string key, string defaultValue) { return Store.TryGetValue(key, out string v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { Store[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
		/// <summary>
		/// Keys hold strings only, so GetInt parses whatever text the key holds, including a
		/// numeric value stored with SetString; Unity keeps each key's stored type and returns the
		/// default for a key saved as a string.
		/// </summary>
		public static int GetInt(string key, int defaultValue) { return Store.TryGetValue(key, out string v) && int.TryParse(v, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int i) ? i : defaultValue; }
		public static void SetFloat(string key, float value) { Store[key] = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Store.TryGetValue(key, out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : defaultValue; }
	}

	public partial class TextAsset : Object
	{
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
	}

	/// <summary>
	/// Always done at once here, unlike Unity, where asynchronous loads and unloads can take
	/// several frames to finish.
	/// </summary>
	public class AsyncOperation { public bool isDone => true; }
	public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

	/// <summary>Resources.Load: TextAssets from ResourcesRoot, blank placeholders for art, null for prefabs that are not here.</summary>
	public static partial class Resources
	{
		static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		/// <summary>Stand-in only: the Player hands in the prefabs that Unity would load from the project.</summary>
		public static void RegisterPrefab(string path, Func<GameObject> build) { prefabs[path] = build; loaded.Remove(path + "|" + typeof(GameObject)); }
		internal static void Reset() { loaded.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			string key = path + "|" + type;
			if (loaded.TryGetValue(key, out Object o) && o) return o;
			o = Find(path, type);
			if (o != null) { o.name = Path.GetFileName(path); loaded[key] = o; }
			return o;
		}
		public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { asset = Load(path) }; }
		/// <summary>
		/// Returns at most the single asset at the path, unlike Unity, which returns every matching
		/// asset in a Resources folder or file.
		/// </summary>
		public static T[] LoadAll<T>(string path) where T : Object { T one = Load<T>(path); return one == null ? new T[0] : new[] { one }; }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		static Object Find(string path, Type type)
		{
			if (Path.GetFileName(path) == "") return null;
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				foreach (string ext in new[] { ".json", ".txt", "" })
				{
					string file = Path.Combine(EngineLoop.ResourcesRoot, path + ext);
					if (File.Exists(file)) return new TextAsset(File.ReadAllText(file));
				}
				if (type == typeof(TextAsset)) return null;
			}
			if (prefabs.TryGetValue(path, out Func<GameObject> build) && (type == typeof(Object) || type == typeof(GameObject))) return EngineLoop.BuildAsset(build);
			// art and sound that is not here: a blank placeholder of the asked type, named after its path; untyped, by folder
			Type t = type;
			if (type == typeof(Object))
			{
				string top = path.Split('/')[0].ToLowerInvariant();
				// an untyped load of art is a prefab holding it
				if (top == "images") return EngineLoop.BuildAsset(() => new GameObject("", typeof(SpriteRenderer)));
				t = top == "sounds" ? typeof(AudioClip) : null;
			}
			if (t == null || t.IsAbstract || t == typeof(GameObject))
			{
				Debug.LogWarning("Resources.Load(\"" + path + "\"): not in the repository (a prefab or engine scene)");
				return null;
			}
			return (Object)Activator.CreateInstance(t, true);
		}
	}
}
