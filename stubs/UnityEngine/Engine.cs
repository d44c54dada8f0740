// Stand-in for the Unity engine's player loop. Engine is not Unity's API: it is the host-facing
// driver (scenes, resources, prefabs, frames, pointer, prefs file) that the Unity player would be.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static int deferDepth;
		static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<KeyValuePair<Object, double>> timedDestroy = new List<KeyValuePair<Object, double>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly List<KeyValuePair<string, AsyncOperation>> pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
		internal static readonly List<string> loadedScenes = new List<string>();
		internal static string activeScene = "";
		static string prefsFile;

		public static bool QuitRequested { get; internal set; }

		public static string PrefsFile
		{
			get { return prefsFile; }
			set { prefsFile = value; PlayerPrefs.Load(); }
		}

		public static void AddScene(string name, Action build) { scenes[name] = build; }
		public static void AddResource(string path, Object asset) { resources[path] = asset; }

		// A GameObject asset: never updated, no Awake/Start; children parented under it are assets too.
		public static GameObject Prefab(string name)
		{
			var g = new GameObject(name);
			g.asset = true;
			return g;
		}

		// Seam for the other stand-ins: live (not destroyed, not asset) components in creation order.
		internal static IEnumerable<T> Live<T>() where T : Component
		{
			var list = new List<T>();
			foreach (Component c in components)
				if (c is T t && !c.destroyed && !c.gameObject.IsAsset) list.Add(t);
			return list;
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds * 60f - 1e-3f);
			for (int i = 0; i < frames; i++) Step();
		}

		public static void Step(float dt = 1f / 60f)
		{
			Time.frameCount++;
			Time.unscaled += dt;
			Time.unscaledDelta = dt;
			Time.delta = dt * Time.timeScale;
			Time.scaled += Time.delta;
			Input.NextFrame();

			while (pendingLoads.Count > 0)
			{
				var load = pendingLoads[0];
				pendingLoads.RemoveAt(0);
				Load(load.Key, load.Value);
			}

			for (bool any = true; any;)
			{
				any = false;
				foreach (MonoBehaviour m in Behaviours())
					if (!m.started) { any = true; Start(m); }
			}

			while (Time.fixedTimeD + Time.fixedDeltaTime <= Time.scaled + 1e-6)
			{
				Time.fixedTimeD += Time.fixedDeltaTime;
				Time.inFixed = true;
				try
				{
					foreach (MonoBehaviour m in Behaviours()) Tick(m, "FixedUpdate");
					// In Unity a yield of WaitForFixedUpdate resumes after the physics step; here
					// it resumes before Physics2D.Step.
					Resume(c => c.wait is WaitForFixedUpdate);
					Physics2D.Step(Time.fixedDeltaTime);
				}
				finally { Time.inFixed = false; }
			}

			// Only Update is sent here. Unity also sends LateUpdate after all Update calls, and a
			// LateUpdate method never runs in this stub.
			foreach (MonoBehaviour m in Behaviours()) Tick(m, "Update");

			Resume(Ready);
			Resume(c => c.wait is WaitForEndOfFrame);

			for (int i = 0; i < timedDestroy.Count; i++)
				if (timedDestroy[i].Value <= Time.scaled + 1e-6)
				{
					pendingDestroy.Add(timedDestroy[i].Key);
					timedDestroy.RemoveAt(i--);
				}
			while (pendingDestroy.Count > 0)
			{
				Object o = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				DestroyNow(o);
			}
			objects.RemoveAll(g => g.destroyed);
			components.RemoveAll(c => c.destroyed);
		}

		// Destroys everything and forgets scenes, resources, time, prefs, input and screen settings.
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform._parent == null) DestroyNow(g);
			objects.Clear();
			components.Clear();
			pendingAwake.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			timedDestroy.Clear();
			scenes.Clear();
			resources.Clear();
			pendingLoads.Clear();
			loadedScenes.Clear();
			activeScene = "";
			deferDepth = 0;
			Time.Reset();
			prefsFile = null;
			PlayerPrefs.Load();
			QuitRequested = false;
			Screen.width = 1080;
			Screen.height = 1920;
			Input.Reset();
			Debug.unityLogger.logEnabled = true;
			Application.targetFrameRate = -1;
			Physics2D.Reset();
			Dorteria.Ads.AdmobManager.Reset();
			Dorteria.Analytics.AppEventManager.Reset();
		}

		// Sets mouse button 0 and touch 0 as seen from the next Step on.
		public static void Pointer(Vector2 screen, bool pressed) { Input.Set(screen, pressed); }

		internal static void QueueLoad(string name, AsyncOperation op)
		{
			pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
		}
		internal static bool HasScene(string name) { return scenes.ContainsKey(name); }

		static void Load(string name, AsyncOperation op)
		{
			if (op.mode == LoadSceneMode.Single)
			{
				foreach (GameObject g in objects.ToArray())
					if (!g.destroyed && g.transform._parent == null && !g.keep && !g.asset) DestroyNow(g);
				loadedScenes.Clear();
				activeScene = name;
			}
			loadedScenes.Add(name);
			deferDepth++;
			try { scenes[name](); }
			finally { EndDefer(); }
			op.isDone = true;
		}

		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (Component c in components)
				if (c is MonoBehaviour m && Runs(m)) list.Add(m);
			return list;
		}
		static bool Runs(MonoBehaviour m)
		{
			return m.awoken && m._enabled && !m.destroyed && m.gameObject.activeInHierarchy && !m.gameObject.IsAsset;
		}
		static void Start(MonoBehaviour m)
		{
			if (m.started || !Runs(m)) return;
			m.started = true;
			Call(m, "Start", null);
		}

		static void Tick(MonoBehaviour m, string message)
		{
			Start(m);
			if (Runs(m)) Call(m, message, null);
		}

		// ---- Awake ----
		internal static void RequestAwake(MonoBehaviour m)
		{
			if (deferDepth > 0) pendingAwake.Add(m);
			else Awake(m);
		}
		internal static void EndDefer()
		{
			if (--deferDepth > 0) return;
			while (pendingAwake.Count > 0)
			{
				var list = pendingAwake.ToArray();
				pendingAwake.Clear();
				foreach (MonoBehaviour m in list) Awake(m);
			}
		}
		static void Awake(MonoBehaviour m)
		{
			if (m.awoken || m.destroyed || !m.gameObject.activeInHierarchy || m.gameObject.IsAsset) return;
			m.awoken = true;
			// Unity sends OnEnable right after Awake and OnDisable when a behaviour is disabled or
			// its object goes inactive. This stub sends neither.
			Call(m, "Awake", null);
		}

		// Called after a change of activeSelf or parent: wakes newly active objects, stops the
		// coroutines of newly inactive ones.
		internal static void ActiveChanged(GameObject g, bool was)
		{
			bool now = g.activeInHierarchy;
			if (now && !was)
				foreach (MonoBehaviour m in g.GetComponentsInChildren<MonoBehaviour>()) RequestAwake(m);
			if (was && !now)
				foreach (Coroutine c in coroutines)
					if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
		}

		// ---- messages by name (private too, cached per type) ----
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static void Call(MonoBehaviour m, string name, object arg)
		{
			Type type = m.GetType();
			if (!methods.TryGetValue((type, name), out MethodInfo mi))
			{
				for (Type t = type; mi == null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (c.Name == name && c.GetParameters().Length <= 1 && !c.IsGenericMethod) { mi = c; break; }
				methods[(type, name)] = mi;
			}
			if (mi == null) return;
			// The return value is dropped. Unity runs a Start declared as IEnumerator as a
			// coroutine, but here such a method's body never runs.
			try { mi.Invoke(m, mi.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
		}
		static void Report(Exception e) { Console.Error.WriteLine(e); }

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Advance(c);
			return c;
		}
		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines)
				if (c.owner == owner) c.done = true;
		}
		static void Advance(Coroutine c)
		{
			c.wait = null;
			try
			{
				if (!c.routine.MoveNext()) { c.done = true; return; }
			}
			catch (Exception e) { c.done = true; Report(e); return; }
			object y = c.routine.Current;
			c.frame = Time.frameCount;
			if (y is IEnumerator nested) y = StartCoroutine(c.owner, nested);
			else if (y is WaitForSeconds ws) c.until = Time.scaled + ws.seconds;
			else if (y is WaitForSecondsRealtime wr) c.until = Time.unscaled + wr.seconds;
			c.wait = y;
		}
		static bool Ready(Coroutine c)
		{
			object w = c.wait;
			if (w is WaitForEndOfFrame || w is WaitForFixedUpdate) return false;
			if (w is AsyncOperation op) return op.isDone;
			if (w is Coroutine child) return child.done;
			if (c.frame >= Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.scaled + 1e-6 >= c.until;
			if (w is WaitForSecondsRealtime) return Time.unscaled + 1e-6 >= c.until;
			return true;
		}
		static void Resume(Func<Coroutine, bool> ready)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				if (ready(c)) Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---- destroy ----
		internal static void ScheduleDestroy(Object o, float t)
		{
			if (t > 0f) timedDestroy.Add(new KeyValuePair<Object, double>(o, Time.scaled + t));
			else if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o);
		}
		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject g)
			{
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour m && m.awoken) Call(m, "OnDestroy", null);
				foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in g.components) c.destroyed = true;
				g.destroyed = true;
				g.transform._parent?.children.Remove(g.transform);
				g.transform._parent = null;
			}
			else if (o is Component c)
			{
				// Unity logs an error when asked to destroy a Transform; this stub returns
				// silently.
				if (c is Transform) return;
				if (c is MonoBehaviour m && m.awoken) Call(m, "OnDestroy", null);
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else o.destroyed = true;
			foreach (Coroutine r in coroutines)
				if (r.owner.destroyed) r.done = true;
		}
	}

	public static class Time
	{
		internal static double scaled, unscaled, fixedTimeD;
		internal static float delta, unscaledDelta;
		internal static bool inFixed;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount { get; internal set; }
		public static float time { get { return (float)(inFixed ? fixedTimeD : scaled); } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : delta; } }
		public static float unscaledDeltaTime { get { return unscaledDelta; } }
		public static float fixedTime { get { return (float)fixedTimeD; } }
		public static float realtimeSinceStartup { get { return (float)unscaled; } }

		internal static void Reset()
		{
			scaled = unscaled = fixedTimeD = 0;
			delta = unscaledDelta = 0f;
			inFixed = false;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal int frame;
		internal double until;
		internal bool done;
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForSecondsRealtime : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSecondsRealtime(float time) { seconds = time; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public class AsyncOperation : YieldInstruction
	{
		internal LoadSceneMode mode;
		public bool isDone { get; internal set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
		public bool isLoaded { get { return name != null && Engine.loadedScenes.Contains(name); } }
	}

	public static class SceneManager
	{
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			LoadSceneAsync(sceneName, mode);
		}
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (sceneName == null || !Engine.HasScene(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			var op = new AsyncOperation { mode = mode };
			Engine.QueueLoad(sceneName, op);
			return op;
		}
		public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }
		public static Scene GetSceneByName(string name)
		{
			return new Scene { name = Engine.loadedScenes.Contains(name) ? name : null };
		}
		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded) return false;
			Engine.activeScene = scene.name;
			return true;
		}
	}
}
