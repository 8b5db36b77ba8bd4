// Stand-in for the Unity engine's player loop and its static services (Time, Debug, Resources,
// Application, Screen, AudioListener, PlayerPrefs). Engine is the small host API: the host registers
// scenes and resources, loads a scene and runs frames; every script message (Awake, OnEnable, Start,
// FixedUpdate every 0.02 s of game time, Update, LateUpdate, camera callbacks, OnDisable, OnDestroy,
// OnApplicationQuit) is sent from here, to private methods too, found by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal sealed class PendingInvoke
		{
			internal MonoBehaviour target;
			internal string method;
			internal double due;
		}

		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		static bool building, inFrame;
		static string pendingLevel;
		internal static string loadedLevel = string.Empty;

		/// <summary>Forgets every object, scene, resource, pref and clock (tests start from here).</summary>
		public static void Reset()
		{
			// The old objects are gone, as after a scene change: they get OnDestroy, test false and equal null.
			foreach (GameObject go in SceneObjects()) if (go.transform.parent == null) DestroyNow(go);
			foreach (GameObject go in scene) foreach (Object o in go.components.Prepend<Object>(go)) o.destroyed = true;
			scene.Clear(); scenes.Clear(); resources.Clear(); destroyQueue.Clear(); invokes.Clear();
			building = inFrame = false; pendingLevel = null; loadedLevel = string.Empty;
			Time.Reset();
			PlayerPrefs.DeleteAll();
			Input.Reset();
			GL.revertBackfacing = false;
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>What Resources.Load(name) answers; a GameObject becomes an asset (a prefab).</summary>
		public static void RegisterResource(string name, Object asset)
		{
			if (asset is GameObject go) Prefab(go);
			resources[name] = asset;
		}

		/// <summary>Turns a built object into a prefab asset: it leaves the scene and gets no messages.</summary>
		public static GameObject Prefab(GameObject go)
		{
			go.isAsset = true;
			foreach (GameObject g in go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject)) g.lifecycleActive = false;
			return go;
		}

		internal static Object Resource(string name) { return resources.TryGetValue(name, out Object o) ? o : null; }

		/// <summary>Replaces the scene by the registered one; during a frame it happens at the frame's end.</summary>
		public static void LoadLevel(string name)
		{
			if (inFrame) { pendingLevel = name; return; }
			if (!scenes.TryGetValue(name, out Action build)) { Debug.LogError("Level '" + name + "' is not registered"); return; }
			foreach (GameObject go in SceneObjects()) if (go.transform.parent == null) DestroyNow(go);
			invokes.Clear();
			loadedLevel = name;
			building = true;
			try { build(); }
			finally { building = false; }
			GameObject[] loaded = SceneObjects().Where(g => g.activeInHierarchy).ToArray();
			foreach (GameObject go in loaded)
			{
				go.lifecycleActive = true;
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
					if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake", null); }
			}
			foreach (GameObject go in loaded)
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
					ActivateComponent(mb);
		}

		/// <summary>Runs the frames that fill the given game time.</summary>
		public static void Advance(float seconds, float dt = 0.02f)
		{
			for (double end = Time.timeAsDouble + seconds - 1e-6; Time.timeAsDouble < end;) Frame(dt);
		}

		/// <summary>One frame: due fixed steps (scripts, then physics), Update, invokes,
		/// LateUpdate, camera callbacks, then the deferred destroys and a pending level load.</summary>
		public static void Frame(float dt)
		{
			inFrame = true;
			Input.BeginFrame();
			double frameTime = Time.timeAsDouble + dt;
			Broadcast("Start");
			while (Time.fixedTimeAsDouble + Time.fixedDeltaTime <= frameTime + 1e-7)
			{
				Time.BeginFixed();
				Broadcast("FixedUpdate");
				foreach (Rigidbody body in Live<Rigidbody>()) body.Step(Time.fixedDeltaTime);
			}
			Time.BeginFrame(frameTime, dt);
			Broadcast("Update");
			foreach (PendingInvoke invoke in invokes.Where(i => i.due <= Time.timeAsDouble + 1e-7).OrderBy(i => i.due).ToArray())
			{
				invokes.Remove(invoke);
				if (invoke.target) Call(invoke.target, invoke.method, null);
			}
			Broadcast("LateUpdate");
			foreach (Camera cam in Live<Camera>())
			{
				if (!cam.enabled) continue;
				foreach (string message in new[] { "OnPreCull", "OnPreRender", "OnPostRender" })
					foreach (MonoBehaviour mb in cam.gameObject.components.OfType<MonoBehaviour>().ToArray())
						if (mb.enabledCalled) Call(mb, message, null);
			}
			foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
			destroyQueue.Clear();
			inFrame = false;
			if (pendingLevel != null) { string level = pendingLevel; pendingLevel = null; LoadLevel(level); }
		}

		/// <summary>Sends OnApplicationQuit to every running script.</summary>
		public static void Quit()
		{
			foreach (MonoBehaviour mb in Live<MonoBehaviour>()) Call(mb, "OnApplicationQuit", null);
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in Live<MonoBehaviour>())
			{
				if (!mb.enabledCalled || mb.destroyed) continue;
				if (message == "Start") { if (!mb.started) { mb.started = true; Call(mb, "Start", null); } }
				else if (mb.started) Call(mb, message, null);
			}
		}

		static T[] Live<T>() where T : Component
		{
			return scene.Where(g => g.lifecycleActive && !g.destroyed).SelectMany(g => g.components.OfType<T>()).ToArray();
		}

		internal static void Register(GameObject go) { scene.Add(go); }

		internal static GameObject[] SceneObjects() { return scene.Where(g => !g.destroyed && !IsAsset(g)).ToArray(); }

		static bool IsAsset(GameObject go) { return go.transform.root.gameObject.isAsset; }

		/// <summary>Brings the messages of go and its children in line with their active state.</summary>
		internal static void Activate(GameObject go)
		{
			if (building || IsAsset(go)) return;
			Transform parent = go.transform.parent;
			Apply(go, parent == null || parent.gameObject.activeInHierarchy);
		}

		static void Apply(GameObject go, bool parentActive)
		{
			bool now = parentActive && go.activeSelf && !go.destroyed;
			if (now != go.lifecycleActive)
			{
				go.lifecycleActive = now;
				foreach (Component c in go.components.ToArray()) ActivateComponent(c);
			}
			foreach (Transform child in go.transform.children.ToArray()) Apply(child.gameObject, now);
		}

		internal static void ActivateComponent(Component c)
		{
			if (building || c.destroyed || !(c is MonoBehaviour mb) || IsAsset(c.gameObject)) return;
			bool live = c.gameObject.lifecycleActive;
			if (live && !c.awoken) { c.awoken = true; Call(c, "Awake", null); }
			bool enable = live && mb.enabled && !c.destroyed;
			if (enable && !c.enabledCalled) { c.enabledCalled = true; Call(c, "OnEnable", null); }
			else if (!enable && c.enabledCalled) { c.enabledCalled = false; Call(c, "OnDisable", null); }
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				go.lifecycleActive = false;
				foreach (Component c in go.components.ToArray()) DestroyNow(c);
				go.destroyed = true;
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				scene.Remove(go);
				return;
			}
			Component component = (Component)obj;
			if (component is MonoBehaviour mb)
			{
				if (mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable", null); }
				if (mb.awoken) Call(mb, "OnDestroy", null);
				invokes.RemoveAll(i => i.target == mb);
			}
			component.destroyed = true;
			if (!(component is Transform)) component.gameObject.components.Remove(component);
		}

		/// <summary>Calls a method of the component by name (public or not, declared on any base type;
		/// optional parameters take their defaults); false when it has none. A string argument is converted to the parameter's type; an exception
		/// thrown by the script is logged, as the engine does.</summary>
		internal static bool Call(Component target, string name, object arg)
		{
			MethodInfo method = Find(target.GetType(), name, arg != null);
			if (method == null) return false;
			ParameterInfo[] ps = method.GetParameters();
			object[] args = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++) args[i] = i == 0 && arg != null ? Convert(arg, ps[0].ParameterType) : ps[i].DefaultValue;
			try
			{
				method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		static object Convert(object arg, Type type)
		{
			if (arg == null || type.IsInstanceOfType(arg)) return arg;
			if (arg is string s && type.IsEnum) return Enum.Parse(type, s, true);
			return System.Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		static MethodInfo Find(Type type, string name, bool withArg)
		{
			string key = type.FullName + "." + name + withArg;
			if (methods.TryGetValue(key, out MethodInfo cached)) return cached;
			MethodInfo found = null;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				MethodInfo[] candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && !m.IsGenericMethod && m.GetParameters().Count(p => !p.IsOptional) <= 1).ToArray();
				found = candidates.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0))
					?? candidates.FirstOrDefault(m => m.GetParameters().Count(p => !p.IsOptional) == (withArg ? 1 : 0))
					?? candidates.FirstOrDefault(m => m.GetParameters().All(p => p.IsOptional));
			}
			methods[key] = found;
			return found;
		}
	}

	public static class Time
	{
		static double now, fixedTimeValue, realtime;

		public static float time => (float)now;
		public static double timeAsDouble => now;
		public static float deltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		internal static double fixedTimeAsDouble => fixedTimeValue;
		public static float realtimeSinceStartup => (float)realtime;

		internal static void Reset() { now = fixedTimeValue = realtime = 0; deltaTime = 0f; }

		internal static void BeginFixed()
		{
			fixedTimeValue += fixedDeltaTime;
			now = fixedTimeValue;
			deltaTime = fixedDeltaTime;
		}

		internal static void BeginFrame(double frameTime, float dt)
		{
			now = frameTime;
			realtime += dt;
			deltaTime = dt;
		}
	}

	public static class Debug
	{
		static readonly object gate = new object();

		public static void Log(object message) { lock (gate) Console.WriteLine(message); }
		public static void LogError(object message) { Log("ERROR: " + message); }
		public static void LogException(Exception exception) { Log("EXCEPTION: " + exception); }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Engine.Resource(path); }
	}

	public static class Application
	{
		public static string loadedLevelName => Engine.loadedLevel;
		public static void LoadLevel(string name) { Engine.LoadLevel(name); }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static int width = 1280;
		public static int height = 720;
	}

	public static class AudioListener
	{
		public static bool pause;
	}

	/// <summary>Kept in memory for the run.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

		public static void SetString(string key, string value) { prefs[key] = value; }
		public static string GetString(string key, string defaultValue = "") { return prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return prefs.ContainsKey(key); }
		public static void DeleteAll() { prefs.Clear(); }
		public static void Save() { }
	}
}
