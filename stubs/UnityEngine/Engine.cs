// Stand-in for the Unity engine's player loop and lifecycle (not Unity API: Engine.Frame and
// Engine.Clear are the stand-in's own entry points for the host and tests). The actual engine is not
// on this machine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<BoxCollider> colliders = new List<BoxCollider>();
		internal static List<Camera> cameras = new List<Camera>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static bool inFrame;
		internal static int version; // grows with every change of what is active or alive

		// One frame at 1/60 s: Start of new behaviours, Update, trigger contacts, coroutines,
		// LateUpdate, then the objects given to Destroy go.
		public static void Frame()
		{
			inFrame = true;
			Time.Advance();
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && !b.started && b.awoken && b._enabled && b.go.activeInHierarchy)
				{
					b.started = true;
					object r = Call(b, "Start", null);
					if (r is IEnumerator) b.StartCoroutine((IEnumerator)r);
				}
			Run(false);
			Physics.CheckTriggers();
			int frame = Time.frameCount;
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.frame != frame && c.Ready) c.Step();
			coroutines.RemoveAll(c => c.done);
			Run(true);
			foreach (Object o in destroyQueue.ToArray()) Object.DestroyImmediate(o);
			destroyQueue.Clear();
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(o => o.destroyed);
			colliders.RemoveAll(o => o.destroyed);
			cameras.RemoveAll(o => o.destroyed);
			inFrame = false;
		}

		static void Run(bool late)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				MethodInfo m = late ? b.lateUpdate : b.update;
				if (m != null && b.started && b._enabled && !b.destroyed && b.go.activeInHierarchy) Invoke(b, m, null);
			}
		}

		// Empties the scene (no messages are sent) and resets the engine's static state.
		public static void Clear()
		{
			foreach (GameObject g in objects)
			{
				Transform t = g.transform;
				while (t.parentT != null) t = t.parentT;
				if (!t.gameObject.isAsset) Kill(g);
			}
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(o => o.destroyed);
			colliders.RemoveAll(o => o.destroyed);
			cameras.RemoveAll(o => o.destroyed);
			coroutines.Clear();
			destroyQueue.Clear();
			Physics.contacts.Clear();
			Time.Reset();
			Input.Reset();
			Screen.width = 480;
			Screen.height = 800;
			Application.QuitRequested = false;
			Application.internetReachability = NetworkReachability.NotReachable;
			PlayerPrefs.Reset();
			inFrame = false;
		}

		static void Kill(GameObject g)
		{
			version++;
			g.destroyed = true;
			foreach (Component c in g.components) c.destroyed = true;
		}

		// ---- messages ----
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		// The message method of that name on the class or its bases, public or not (cached per type).
		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			MethodInfo m;
			if (methods.TryGetValue((type, name, args), out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length == args) { m = mi; break; }
			methods[(type, name, args)] = m;
			return m;
		}

		internal static object Call(MonoBehaviour b, string name, object arg)
		{
			return Invoke(b, FindMethod(b.GetType(), name, arg == null ? 0 : 1), arg);
		}

		static object Invoke(MonoBehaviour b, MethodInfo m, object arg)
		{
			if (m == null) return null;
			try { return m.Invoke(b, arg == null ? null : new[] { arg }); }
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); return null; }
		}

		// ---- lifecycle ----
		internal static void Wake(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.destroyed) return;
			if (!b.awoken) { b.awoken = true; Call(b, "Awake", null); }
			if (b._enabled && !b.onEnabled && !b.destroyed && b.go.activeInHierarchy) { b.onEnabled = true; Call(b, "OnEnable", null); }
		}

		static void Sleep(MonoBehaviour b)
		{
			if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable", null); }
		}

		internal static void EnableChanged(MonoBehaviour b)
		{
			if (b._enabled) Wake(b); else Sleep(b);
		}

		internal static void ActiveChanged(GameObject g, bool before)
		{
			version++;
			bool now = g.activeInHierarchy;
			if (now == before) return;
			if (now) Activate(g); else Deactivate(g);
		}

		static void Activate(GameObject g)
		{
			if (!g.activeInHierarchy || g.destroyed) return;
			foreach (Component c in g.components.ToArray())
				if (g.activeInHierarchy) Wake(c);
			foreach (Transform t in g.transform.children.ToArray()) Activate(t.gameObject);
		}

		static void Deactivate(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour)
				{
					Sleep((MonoBehaviour)c);
					foreach (Coroutine co in coroutines) if (co.owner == c) co.done = true;
				}
			foreach (Transform t in g.transform.children.ToArray()) Deactivate(t.gameObject);
		}

		internal static void DestroyTree(GameObject g)
		{
			if (g.activeInHierarchy) Deactivate(g);
			Transform p = g.transform.parentT;
			if (p != null) p.children.Remove(g.transform);
			Ruin(g);
		}

		static void Ruin(GameObject g)
		{
			version++;
			foreach (Component c in g.components.ToArray()) Ruin(c);
			foreach (Transform t in g.transform.children.ToArray()) Ruin(t.gameObject);
			g.destroyed = true;
		}

		static void Ruin(Component c)
		{
			if (c.destroyed) return;
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				foreach (Coroutine co in coroutines) if (co.owner == b) co.done = true;
				if (b.awoken) Call(b, "OnDestroy", null);
			}
			c.destroyed = true;
			version++;
		}

		internal static void DestroyComponent(Component c)
		{
			if (c is Transform) { DestroyTree(c.go); return; }
			if (c is MonoBehaviour) Sleep((MonoBehaviour)c);
			Ruin(c);
			c.go.components.Remove(c);
		}
	}

	public static class Time
	{
		public const float frameTime = 1f / 60f;
		internal static double now; // kept in double so that waits add up exactly
		public static float timeScale = 1;
		/// <summary>
		/// Unlike Unity, where deltaTime follows the real length of each frame, every frame here
		/// lasts exactly 1/60 s before timeScale is applied, so at timeScale 0.5 each frame gives
		/// about 0.0083 s.
		/// </summary>
		public static float deltaTime { get { return frameTime * timeScale; } }
		/// <summary>
		/// Also fixed: unscaledDeltaTime is always 1/60 s here, however long the frame really took,
		/// unlike Unity.
		/// </summary>
		public static float unscaledDeltaTime { get { return frameTime; } }
		public static float time { get { return (float)now; } }
		public static int frameCount { get; private set; }

		internal static void Advance() { frameCount++; now += (double)timeScale / 60; }
		internal static void Reset() { timeScale = 1; now = 0; frameCount = 0; }
	}

	public static class Screen
	{
		// Settable here (stand-in) so the host or a test can pick a screen size.
		public static int width = 480;
		public static int height = 800;
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Always false in this stub, so code that checks for the editor always takes the player
		/// path.
		/// </summary>
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// A fixed name here, whatever scene would be loaded, where Unity gives the name of the
		/// level actually loaded.
		/// </summary>
		public static string loadedLevelName { get { return "Main"; } }
		// Stand-in: the device's connection, set by a test or the host's network command; NotReachable otherwise.
		public static NetworkReachability internetReachability = NetworkReachability.NotReachable;
		// Stand-in: Quit() only sets this flag; the host stops when it sees it.
		public static bool QuitRequested;
		public static void Quit() { QuitRequested = true; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception ex) { Console.Error.WriteLine("Exception: " + ex); }
	}

	public struct LayerMask
	{
		/// <summary>
		/// A fixed table of four layers in this stub, where Unity reads the project's layer
		/// settings; an unknown name gives -1 in both.
		/// </summary>
		public static int NameToLayer(string name)
		{
			switch (name)
			{
				case "Default": return 0;
				case "UI": return 5;
				case "Block": return 8;
				case "Cube": return 9;
				default: return -1;
			}
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		/// <summary>
		/// Draws nothing in this stub.
		/// </summary>
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
