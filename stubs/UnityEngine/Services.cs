// Stand-in for the engine (UnityEngine), not the engine: time, logging, application, assets,
// preferences, input, downloads, rendering and physics parts, called members only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
	public static class Time
	{
		internal static double exactTime;
		internal static double levelTime;
		public static int frameCount { get; internal set; }
		public static float time { get { return (float)exactTime; } }
		public static float deltaTime { get; internal set; }
		public static float timeSinceLevelLoad { get { return (float)levelTime; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Host.Print(message == null ? "Null" : message.ToString()); }

		public static void LogError(object message)
		{
			// A null message throws here because ToString is called on it; Unity logs "Null"
			// instead.
			Host.errors.Add(message.ToString());
			Host.Print("ERROR: " + message);
		}
	}

	public enum RuntimePlatform { OSXEditor, WindowsEditor, LinuxEditor, IPhonePlayer, Android }

	public static class Application
	{
		public static RuntimePlatform platform { get; internal set; }
		/// <summary>
		/// This stub gives the running program's base directory without a trailing separator; Unity
		/// gives the game's data folder, which differs per platform.
		/// </summary>
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

		public static bool isEditor
		{
			get { return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.LinuxEditor; }
		}

		public static void OpenURL(string url)
		{
			// Only records and logs the address; Unity hands it to the browser or the app that
			// handles it.
			Host.openedURLs.Add(url);
			Debug.Log("Application.OpenURL: " + url);
		}

		public static void Quit()
		{
			// Only sets a flag and logs; Unity closes the player, and ignores the call in the
			// editor.
			Host.quitRequested = true;
			Debug.Log("Application.Quit");
		}

		// Destroys what DontDestroyOnLoad did not keep, builds the level and tells every behaviour.
		public static void LoadLevel(int index)
		{
			foreach (GameObject go in Engine.objects.ToArray())
				if (go.InScene && ReferenceEquals(go.transform.parent, null) && !go.keep)
					Engine.DestroyNow(go);
			Time.levelTime = 0;
			Debug.Log("Application.LoadLevel: " + index);
			Action build;
			if (Host.levels.TryGetValue(index, out build))
				build();
			Engine.SendToAll("OnLevelWasLoaded", index);
		}
	}

	public class AudioClip : Object { }
	public class Texture2D : Object { }
	public class Material : Object { }

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		public static string folder { get { return Path.Combine(Application.dataPath, "Resources"); } }

		// A prefab that the host registered, else a file under Resources/, else null.
		public static Object Load(string path)
		{
			GameObject prefab;
			if (Host.resources.TryGetValue(path, out prefab))
				return prefab;
			string dir = Path.GetDirectoryName(Path.Combine(folder, path));
			if (!Directory.Exists(dir))
				return null;
			// Files are read straight from the Resources folder beside the program, and only audio
			// and text extensions are known, so any other file gives null; Unity loads assets of
			// every type from the built game.
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
			{
				string extension = Path.GetExtension(file).ToLowerInvariant();
				if (extension == ".wav" || extension == ".ogg")
					return new AudioClip { name = Path.GetFileNameWithoutExtension(file) };
				if (extension == ".txt" || extension == ".json")
					return new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file) };
			}
			return null;
		}
	}

	// Kept in the file that the host names, written on every change.
	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		internal static string file;

		public static int GetInt(string key, int defaultValue = 0)
		{
			int value;
			return ints.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			ints[key] = value;
			// The file is rewritten on every SetInt; Unity keeps changes in memory until Save or a
			// normal quit.
			Save();
		}

		public static void Save()
		{
			if (file == null)
				return;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pair in ints)
				lines.Add(pair.Key + "=" + pair.Value);
			File.WriteAllLines(file, lines);
		}

		internal static void Load(string path)
		{
			ints.Clear();
			file = path;
			if (path != null && File.Exists(path))
				foreach (string line in File.ReadAllLines(path))
				{
					int split = line.LastIndexOf('=');
					if (split > 0)
						ints[line.Substring(0, split)] = int.Parse(line.Substring(split + 1));
				}
		}
	}

	public enum KeyCode { None, Escape }

	public static class Input
	{
		internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

		public static Vector3 acceleration { get; internal set; }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
	}

	// Reads file:// and http:// addresses at once; texture is set when bytes came.
	public class WWW
	{
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		/// <summary>
		/// Always true because the constructor blocks until the read ends or fails; Unity's WWW
		/// downloads in the background and becomes done later.
		/// </summary>
		public bool isDone { get { return true; } }
		public string text { get { return bytes == null ? string.Empty : System.Text.Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get; private set; }

		public WWW(string url)
		{
			try
			{
				if (url.StartsWith("file://"))
					bytes = File.ReadAllBytes(url.Substring("file://".Length));
				else
					using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
						bytes = client.GetByteArrayAsync(url).GetAwaiter().GetResult();
				texture = new Texture2D { name = url };
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;

		// Its object's world box: position plus or minus lossyScale / 2.
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public float mass = 1;
		public Vector3 velocity;

		public void AddForce(Vector3 force)
		{
			if (!isKinematic)
				velocity = velocity + force * (Time.deltaTime / mass);
		}
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
	}

	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5;
		public float aspect = 1.5f;

		public static Camera main
		{
			get
			{
				foreach (Component c in Engine.SceneComponents(false))
					if (c is Camera)
						return (Camera)c;
				return null;
			}
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 p = transform.position;
			// Camera rotation and the orthographic flag are ignored; Unity's result follows the
			// camera's full transform and, for a perspective camera, its field of view.
			return new Vector3(p.x + (position.x - 0.5f) * 2 * orthographicSize * aspect, p.y + (position.y - 0.5f) * 2 * orthographicSize, p.z + position.z);
		}
	}

	public static class Gizmos
	{
		public static void DrawLine(Vector3 from, Vector3 to) { Host.gizmoLines.Add(new[] { from, to }); }
	}

	public static class LayerMask
	{
		static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "HUD" };

		public static int NameToLayer(string layerName) { return Array.IndexOf(layers, layerName); }
	}

	/// <summary>
	/// The host's own calls: the program that runs the game (the example, or a test) builds scenes, runs
	/// frames and sends what the device would send.
	/// </summary>
	public static class Host
	{
		internal static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
		internal static readonly Dictionary<string, GameObject> resources = new Dictionary<string, GameObject>();
		public static readonly List<string> log = new List<string>();
		public static readonly List<string> errors = new List<string>();
		public static readonly List<string> openedURLs = new List<string>();
		public static readonly List<Vector3[]> gizmoLines = new List<Vector3[]>();
		public static bool quitRequested;
		public static bool echo = true;
		internal static event Action reset;

		internal static void Print(string line)
		{
			log.Add(line);
			if (echo)
				Console.WriteLine(line);
		}

		/// <summary>Empties the scene and every stand-in; player prefs are kept in prefsFile (none: in memory).</summary>
		public static void Reset(string prefsFile)
		{
			foreach (GameObject go in Engine.objects.ToArray())
				Engine.DestroyNow(go);
			Engine.objects.Clear();
			Engine.coroutines.Clear();
			Engine.destroyQueue.Clear();
			Engine.nextFrame.Clear();
			levels.Clear();
			resources.Clear();
			log.Clear();
			errors.Clear();
			openedURLs.Clear();
			gizmoLines.Clear();
			quitRequested = false;
			Time.exactTime = Time.levelTime = 0;
			Time.frameCount = 0;
			Application.platform = RuntimePlatform.Android;
			Input.acceleration = Vector3.zero;
			PlayerPrefs.Load(prefsFile);
			if (reset != null)
				reset();
		}

		public static RuntimePlatform Platform { set { Application.platform = value; } }
		public static Vector3 Acceleration { set { Input.acceleration = value; } }

		public static void RegisterLevel(int index, Action build) { levels[index] = build; }
		public static void RegisterResource(string path, GameObject prefab) { resources[path] = prefab; }

		/// <summary>An object that stays out of the scene until it is instantiated.</summary>
		public static GameObject Prefab(string name) { return new GameObject(name, true); }

		internal static void NextFrame(Action action) { Engine.nextFrame.Add(action); }

		/// <summary>Runs one frame: answers due, Start, Update, coroutines, then the destroys.</summary>
		public static void Frame(float deltaTime)
		{
			Time.frameCount++;
			Time.deltaTime = deltaTime;
			Time.exactTime += deltaTime;
			Time.levelTime += deltaTime;
			Input.down.Clear();
			Input.down.UnionWith(Input.pressed);
			Input.pressed.Clear();
			Action[] due = Engine.nextFrame.ToArray();
			Engine.nextFrame.Clear();
			foreach (Action action in due)
				action();
			foreach (Component c in Engine.SceneComponents(true))
			{
				MonoBehaviour mb = (MonoBehaviour)c;
				if (!mb.started && mb.awoken && !mb.destroyed)
				{
					mb.started = true;
					Engine.Send(mb, "Start");
				}
			}
			foreach (Component c in Engine.SceneComponents(true))
				if (!c.destroyed && ((MonoBehaviour)c).started)
					Engine.Send(c, "Update");
			Engine.RunCoroutines();
			Engine.EndOfFrame();
		}

		/// <summary>Runs frames of the given step for that many seconds.</summary>
		public static void Run(float seconds, float step = 0.02f)
		{
			for (double t = 0; t < seconds - 1e-6; t += step)
				Frame(step);
		}

		public static void PressKey(KeyCode key) { Input.pressed.Add(key); }
		public static void Pause(bool paused) { Engine.SendToAll("OnApplicationPause", paused); }

		public static void Quit()
		{
			Engine.SendToAll("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		/// <summary>The physics engine's collision on that object at that speed.</summary>
		public static void Collide(GameObject go, float speed)
		{
			Collision collision = new Collision { relativeVelocity = new Vector3(0, speed, 0) };
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour)
					Engine.Send(c, "OnCollisionEnter", collision);
		}

		public static void DrawGizmos(GameObject selected)
		{
			gizmoLines.Clear();
			foreach (Component c in selected.components.ToArray())
				if (c is MonoBehaviour)
					Engine.Send(c, "OnDrawGizmosSelected");
		}
	}
}
