// Stand-in for the Unity engine's runtime: time, input, screen, PlayerPrefs, Application, Debug,
// Resources and coroutine waits, and EngineHost, the few calls with which the host builds a scene
// and runs its frames. Plain: the host's frames drive everything, nothing runs by itself.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<AsyncOperation> loading = new List<AsyncOperation>();
		static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysPressed = new HashSet<KeyCode>();
		internal static int frame;
		public static bool building { get; private set; }
		public static bool quitRequested { get; internal set; }
		public static TextWriter log = Console.Out;

		// While the host builds a scene no Awake runs; when the build ends, the active objects wake.
		public static void BeginBuild() { building = true; }

		public static void EndBuild()
		{
			building = false;
			foreach (GameObject g in objects.ToArray())
				if (g.transform.parent == null)
					GameObject.Refresh(g);
		}

		// A prefab lives outside the scene: it never wakes, and its copies do.
		public static void MakePrefab(GameObject go) { go.isPrefab = true; }

		// The loader that Application.LoadLevelAdditiveAsync runs for a scene name.
		public static void RegisterScene(string name, Action loader) { scenes[name] = loader; }

		public static void UsePrefsFile(string path) { PlayerPrefs.Use(path); }

		// The key is down for the one frame after this.
		public static void PressKey(KeyCode key) { keysPressed.Add(key); }
		internal static bool IsKeyDown(KeyCode key) { return keysDown.Contains(key); }

		public static void Broadcast(string methodName, object value = null)
		{
			foreach (GameObject g in objects.ToArray())
				g.SendMessage(methodName, value);
		}

		// One frame of the given unscaled length: scene loads, sound, Start, Update, coroutines,
		// LateUpdate.
		public static void Step(float seconds)
		{
			frame++;
			Time.unscaledDeltaTime = seconds;
			Time.deltaTime = seconds * Time.timeScale;
			Time.realtimeSinceStartup += seconds;
			keysDown = keysPressed;
			keysPressed = new HashSet<KeyCode>();
			foreach (AsyncOperation op in loading.ToArray()) {
				loading.Remove(op);
				scenes[op.sceneName]();
				op.isDone = true;
			}
			foreach (GameObject g in objects.ToArray())
				if (g.activeInHierarchy)
					foreach (AudioSource a in g.components.FindAll(c => c is AudioSource))
						a.Advance(seconds);
			List<MonoBehaviour> live = Live();
			foreach (MonoBehaviour b in live)
				if (b.live && !b.started) {
					b.started = true;
					b.Call("Start");
				}
			foreach (MonoBehaviour b in live)
				if (b.live)
					b.Call("Update");
			foreach (MonoBehaviour b in Live())
				b.StepCoroutines();
			foreach (MonoBehaviour b in Live())
				if (b.live)
					b.Call("LateUpdate");
		}

		static List<MonoBehaviour> Live()
		{
			List<MonoBehaviour> live = new List<MonoBehaviour>();
			foreach (GameObject g in objects.ToArray())
				if (g.activeInHierarchy)
					foreach (Component c in g.components)
						if (c is MonoBehaviour b && b.live)
							live.Add(b);
			return live;
		}

		// Clears the scene, time, keys, scenes and preferences, for a new start in the same process.
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray())
				GameObject.Forget(g);
			scenes.Clear();
			loading.Clear();
			keysDown.Clear();
			keysPressed.Clear();
			building = false;
			quitRequested = false;
			Time.timeScale = 1f;
			Time.realtimeSinceStartup = Time.deltaTime = Time.unscaledDeltaTime = 0f;
			PlayerPrefs.Use(null);
		}
	}

	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return EngineHost.IsKeyDown(key); }
	}

	public static class Screen
	{
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
	}

	// Kept in the file that the host names, so a second start finds what the first saved.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		static string file;

		internal static void Use(string path)
		{
			file = path;
			values.Clear();
			if (path != null && File.Exists(path))
				foreach (string line in File.ReadAllLines(path)) {
					int tab = line.IndexOf('\t');
					if (tab > 0)
						values[line.Substring(0, tab)] = line.Substring(tab + 1);
				}
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out string v) ? v : defaultValue; }
		public static void SetString(string key, string value) { values[key] = value; }

		public static void Save()
		{
			if (file == null)
				return;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in values)
				lines.Add(pair.Key + "\t" + pair.Value);
			File.WriteAllLines(file, lines);
		}
	}

	public enum RuntimePlatform { WindowsEditor, Android, IPhonePlayer }

	public static class Application
	{
		// The game is an Android build.
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static void Quit() { EngineHost.quitRequested = true; }

		// Runs the scene loader that the host registered under the name, at the next frame.
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation { sceneName = levelName };
			EngineHost.loading.Add(op);
			return op;
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { EngineHost.log.WriteLine(message); }
		public static void LogWarning(object message) { EngineHost.log.WriteLine("Warning: " + message); }
	}

	public static class Resources
	{
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	public class YieldInstruction { }

	public class WaitForEndOfFrame : YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string sceneName;
		public bool isDone { get; internal set; }
	}
}
