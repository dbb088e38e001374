// Part of the plain stand-in of the Unity engine: the frame loop (Start, Update, coroutines, Invoke, LateUpdate, Destroy),
// message methods found by reflection, and the log. The Player and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		public const float FixedStep = 1f / 60f;
		public static readonly List<string> Log = new List<string>();
		public static bool EchoLog;
		public static string ResourcesRoot = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
		internal static bool buildingAsset;
		static readonly List<GameObject> live = new List<GameObject>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Func<bool>> ticks = new List<Func<bool>>();

		internal class Invocation { public string method; public float at; public float repeat; }

		internal static void Register(GameObject g) { live.Add(g); }
		internal static void Unregister(GameObject g) { live.Remove(g); }
		internal static IEnumerable<GameObject> LiveObjects() { return live.Where(g => !g.isAsset && !g.destroyed).ToList(); }

		/// <summary>Builds an asset (a prefab): objects made inside are not in the scene and get no messages until instantiated.</summary>
		public static GameObject BuildAsset(Func<GameObject> build)
		{
			bool was = buildingAsset;
			buildingAsset = true;
			try { return build(); } finally { buildingAsset = was; }
		}

		/// <summary>Destroys every object and clears the engine's state.</summary>
		public static void Reset()
		{
			foreach (GameObject g in live.ToList()) if (!g.destroyed && g.transform.parent == null) DestroyNow(g);
			live.Clear(); pendingDestroy.Clear(); ticks.Clear(); Log.Clear();
			Time.Reset(); Input.Reset(); Resources.Reset(); PlayerPrefs.Reload();
			Camera.main = null;
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }

		public static void RunFrame()
		{
			Time.Advance(FixedStep);
			List<MonoBehaviour> behaviours = Behaviours();
			foreach (MonoBehaviour b in behaviours)
				if (Runs(b) && !b.started) { b.started = true; CallMessage(b, "Start"); }
			// as many fixed steps as the game time has passed, before Update
			for (; Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-4f; Time.fixedTime += Time.fixedDeltaTime)
				foreach (MonoBehaviour b in behaviours) if (Runs(b) && b.started) CallMessage(b, "FixedUpdate");
			foreach (MonoBehaviour b in behaviours) if (Runs(b) && b.started) CallMessage(b, "Update");
			foreach (MonoBehaviour b in Behaviours()) StepCoroutines(b);
			foreach (MonoBehaviour b in Behaviours()) if (b.gameObject.activeInHierarchy) RunInvocations(b);
			foreach (MonoBehaviour b in Behaviours()) if (Runs(b) && b.started) CallMessage(b, "LateUpdate");
			foreach (Func<bool> tick in ticks.ToList()) if (!tick()) ticks.Remove(tick);
			FlushDestroys();
			Input.EndFrame();
		}

		static List<MonoBehaviour> Behaviours() { return LiveObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => !b.destroyed).ToList(); }
		static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

		static void StepCoroutines(MonoBehaviour b)
		{
			if (b.destroyed || !b.gameObject.activeInHierarchy) return;
			foreach (Coroutine c in b.coroutines.ToList()) c.Step();
		}

		static void RunInvocations(MonoBehaviour b)
		{
			foreach (Invocation i in b.invocations.ToList())
			{
				if (Time.time + 1e-4f < i.at || !b.invocations.Contains(i)) continue;
				if (i.repeat > 0f) i.at += i.repeat; else b.invocations.Remove(i);
				CallMessage(b, i.method);
			}
		}

		internal static void ScheduleDestroy(Object obj) { pendingDestroy.Add(obj); }

		static void FlushDestroys()
		{
			foreach (Object o in pendingDestroy.ToList())
			{
				pendingDestroy.Remove(o);
				if (o) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject g) { g.OnDestroyedByEngine(); return; }
			if (obj is Component c)
			{
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				if (c is MonoBehaviour b && b.awoken)
				{
					if (b.enabled && b.gameObject.activeInHierarchy) CallMessage(b, "OnDisable");
					CallMessage(b, "OnDestroy");
				}
				c.gameObject.components.Remove(c);
			}
			obj.OnDestroyedByEngine();
		}

		/// <summary>Calls a message method (any visibility) by name; one that returns IEnumerator runs as a coroutine. Exceptions are logged.</summary>
		internal static bool CallMessage(MonoBehaviour b, string name, object value = null)
		{
			if (b.destroyed) return false;
			try
			{
				object r = InvokeMethod(b, name, value, out bool found);
				if (r is IEnumerator e && b.gameObject.activeInHierarchy) b.StartCoroutine(e);
				return found;
			}
			catch (Exception ex)
			{
				LogException(ex is TargetInvocationException t && t.InnerException != null ? t.InnerException : ex);
				return true;
			}
		}

		internal static object InvokeMethod(object target, string name, object value, out bool found)
		{
			found = false;
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length > 1) continue;
					found = true;
					try { return m.Invoke(target, ps.Length == 0 ? null : new[] { value }); }
					catch (TargetInvocationException ex) { throw ex.InnerException ?? ex; }
				}
			}
			return null;
		}

		internal static void LogException(Exception ex) { Write("Exception: " + ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace); }

		internal static void Write(string line)
		{
			Log.Add(line);
			if (EchoLog) Console.WriteLine(line);
		}
	}

	public class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }

	/// <summary>A running coroutine: a stack of nested IEnumerators, stepped once a frame.</summary>
	public sealed class Coroutine
	{
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal string methodName; // set only when started by name
		internal bool done;
		float waitUntil = -1f;
		int lastFrame = -1;
		Coroutine waitFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}
		internal void Stop() { done = true; owner.coroutines.Remove(this); }

		internal void Step()
		{
			if (done || lastFrame == Time.frameCount) return;
			lastFrame = Time.frameCount;
			if (owner.destroyed || !owner.gameObject.activeInHierarchy) { Stop(); return; }
			if (waitFor != null && !waitFor.done) return;
			if (waitUntil >= 0f && Time.time + 1e-4f < waitUntil) return;
			waitFor = null; waitUntil = -1f;
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { EngineLoop.LogException(ex); Stop(); return; }
				if (done) return;
				if (!more) { stack.Pop(); continue; }
				object y = top.Current;
				if (y is WaitForSeconds w) { waitUntil = Time.time + w.seconds; return; }
				if (y is Coroutine c) { if (!c.done) { waitFor = c; return; } continue; }
				// An AsyncOperation is passed over at once here, while Unity resumes the coroutine
				// only when the operation has finished.
				if (y is AsyncOperation) continue;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				return;
			}
			Stop();
		}
	}
}
