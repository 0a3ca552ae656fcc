// Stand-in for the Unity engine, which is not on these machines: a plain world of GameObjects and
// components that really runs the scripts (messages, frames, coroutines, invokes, triggers, scene
// loads, saved prefs), with only the members the scripts and the host in example/ call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine {

	public class Object {
		public virtual string name { get; set; }
		internal bool destroyed;

		// Unity's null rule: a destroyed object equals null.
		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// Only GameObjects are queued for destruction; destroying a component does nothing in this
		/// stub, whereas Unity removes that component.
		/// </summary>
		public static void Destroy(Object obj, float t = 0f) { World.Destroy(obj, t); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return World.Instantiate((GameObject)original, position, rotation);
		}
		/// <summary>
		/// A component passed here throws InvalidCastException in this stub; Unity accepts a
		/// component and keeps its GameObject.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { ((GameObject)target).kept = true; }
	}

	public class GameObject : Object {
		/// <summary>
		/// Any string can be set here, unlike Unity, which rejects a tag not defined in the
		/// project.
		/// </summary>
		public string tag = "Untagged";
		public Transform transform;
		internal bool activeSelf = true, kept, inWorld = true;
		internal List<Component> components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			transform = new Transform { go = this };
			components.Add(transform);
			World.roots.Add(this);
		}

		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null ? inWorld : transform.parent.gameObject.activeInHierarchy); }
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			Attach(c);
			return c;
		}

		internal void Attach(Component c) {
			c.go = this;
			components.Add(c);
			if (activeInHierarchy && !World.loading)
				World.Wake(c);
		}

		public T GetComponent<T>() where T : class {
			return components.OfType<T>().FirstOrDefault();
		}

		public T GetComponentInChildren<T>() where T : class {
			return World.Tree(this).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
		}

		public void SetActive(bool value) {
			if (activeSelf == value) return;
			bool was = activeInHierarchy;
			activeSelf = value;
			if (was != activeInHierarchy)
				World.Activate(this, value);
		}

		/// <summary>
		/// Only a whole name matches here; Unity's Find also takes a path with slashes.
		/// </summary>
		public static GameObject Find(string name) {
			return World.Active().FirstOrDefault(g => g.name == name);
		}

		public static GameObject FindGameObjectWithTag(string tag) {
			return World.Active().FirstOrDefault(g => g.tag == tag);
		}
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public T GetComponent<T>() where T : class { return go.GetComponent<T>(); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		public void StartCoroutine(string methodName) {
			World.StartCoroutine(this, (IEnumerator)World.Method(GetType(), methodName).Invoke(this, null));
		}

		public void Invoke(string methodName, float time) {
			World.invokes.Add(new World.Pending { owner = this, method = methodName, due = Time.time + time });
		}
	}

	public class Transform : Component {
		internal Vector3 local;
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Quaternion rotation = Quaternion.identity;

		public Vector3 position {
			// Only translation is composed here: parent rotation and scale are ignored, where
			// Unity applies the full parent transform.
			get { return parentTransform == null ? local : parentTransform.position + local; }
			set { local = parentTransform == null ? value : value - parentTransform.position; }
		}

		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 world = position;
				if (parentTransform != null) parentTransform.children.Remove(this);
				else World.roots.Remove(gameObject);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				else World.roots.Add(gameObject);
				position = world;
			}
		}

		public Vector3 forward { get { return rotation.forward; } }
		public void LookAt(Transform target) { LookAt(target.position); }
		public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }
	}

	/// <summary>A box collider: centre relative to its object, size in world units.</summary>
	public class Collider : Component {
		public bool isTrigger;
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);

		internal bool Overlaps(Collider other) {
			Vector3 d = (transform.position + center) - (other.transform.position + other.center);
			// Axis-aligned boxes: rotation and scale play no part here, unlike a rotated or scaled
			// Unity BoxCollider.
			return Math.Abs(d.x) * 2 < size.x + other.size.x && Math.Abs(d.y) * 2 < size.y + other.size.y && Math.Abs(d.z) * 2 < size.z + other.size.z;
		}
	}

	/// <summary>The frame loop and the world of objects; the host registers scenes and steps frames.</summary>
	public static class World {
		internal class Pending {
			public MonoBehaviour owner;
			public string method;
			public float due;
			public IEnumerator routine;
			public WWW www;
			public int frame;
			public GameObject obj;
		}

		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static string sceneName;
		public static bool quit;
		static int frame;
		internal static List<GameObject> roots = new List<GameObject>();
		internal static List<Pending> invokes = new List<Pending>();
		static List<Pending> routines = new List<Pending>();
		static List<Pending> destroys = new List<Pending>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static string levelToLoad;
		internal static bool loading;

		internal static IEnumerable<GameObject> Tree(GameObject root) {
			yield return root;
			foreach (Transform child in root.transform.children.ToList())
				foreach (GameObject g in Tree(child.gameObject))
					yield return g;
		}

		public static IEnumerable<GameObject> Active() {
			return roots.ToList().SelectMany(r => ActiveTree(r));
		}

		static IEnumerable<GameObject> ActiveTree(GameObject g) {
			if (!g.activeSelf || g.destroyed) return Enumerable.Empty<GameObject>();
			return new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => ActiveTree(c.gameObject)));
		}

		static IEnumerable<MonoBehaviour> Behaviours() {
			return Active().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		}

		/// <summary>Finds a message by name on the type, then its base types, private ones included.</summary>
		internal static MethodInfo Method(Type type, string name) {
			if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return methods[(type, name)] = found;
		}

		internal static void Send(Component c, string message, params object[] args) {
			MethodInfo m = Method(c.GetType(), message);
			if (m == null) return;
			try {
				m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
			} catch (TargetInvocationException e) {
				Console.Error.WriteLine(e.InnerException);
			}
		}

		internal static void Wake(Component c) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) return;
			if (!b.awoken) {
				b.awoken = true;
				Send(b, "Awake");
			}
			// OnEnable is sent here even when enabled is false, unlike Unity.
			Send(b, "OnEnable");
		}

		internal static void Activate(GameObject g, bool active) {
			foreach (Component c in g.components.ToList()) {
				if (active && !loading) Wake(c);
				else if (!active && c is MonoBehaviour b && b.awoken) Send(c, "OnDisable");
			}
			foreach (Transform child in g.transform.children.ToList())
				if (child.gameObject.activeSelf) Activate(child.gameObject, active);
		}

		internal static void Destroy(Object obj, float t) {
			// HostilePlayer asks again every frame; the first request stands, as in Unity.
			if (obj is GameObject g && !g.destroyed && !destroys.Any(p => p.obj == g))
				destroys.Add(new Pending { due = Time.time + t, obj = g });
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			Pending p = new Pending { owner = owner, routine = routine };
			routines.Add(p);
			Resume(p);
		}

		static void Resume(Pending p) {
			p.frame = frame;
			bool more;
			try {
				more = p.routine.MoveNext();
			} catch (Exception e) {
				Console.Error.WriteLine(e);
				more = false;
			}
			if (!more) {
				routines.Remove(p);
				return;
			}
			object current = p.routine.Current;
			p.due = current is WaitForSeconds w ? Time.time + w.seconds : 0f;
			p.www = current as WWW;
		}

		internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Copy(original, null, map);
			copy.name = original.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map.ToList())
				if (pair.Key is Component)
					foreach (FieldInfo f in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
						object value = f.GetValue(pair.Key);
						f.SetValue(pair.Value, value is Object o && map.ContainsKey(o) ? map[o] : value);
					}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			roots.Add(copy);
			if (copy.activeSelf) Activate(copy, true);
			return copy;
		}

		static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map) {
			GameObject copy = new GameObject(source.name) { tag = source.tag, activeSelf = source.activeSelf };
			roots.Remove(copy);
			copy.transform.parentTransform = parent;
			if (parent != null) parent.children.Add(copy.transform);
			copy.transform.local = source.transform.local;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components.Where(c => !(c is Transform))) {
				Component cc = (Component)Activator.CreateInstance(c.GetType());
				cc.go = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children)
				Copy(child.gameObject, copy.transform, map);
			return copy;
		}

		/// <summary>A prefab: an object the host keeps out of the world, so that Find and frames don't see it.</summary>
		public static GameObject Prefab(string name) {
			GameObject g = new GameObject(name);
			roots.Remove(g);
			g.inWorld = false;
			return g;
		}

		/// <summary>One frame of simulated time.</summary>
		public static void Step() {
			frame++;
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour b in Behaviours())
				if (!b.started && b.enabled && !b.destroyed) {
					b.started = true;
					Send(b, "Start");
				}
			Physics();
			foreach (MonoBehaviour b in Behaviours())
				if (b.started && b.enabled && b.gameObject.activeInHierarchy) Send(b, "Update");
			foreach (Pending p in routines.ToList())
				if (p.frame != frame && Time.time >= p.due && routines.Contains(p)) {
					// The whole frame blocks until the download ends, where Unity keeps running
					// frames meanwhile.
					if (p.www != null) p.www.Wait();
					Resume(p);
				}
			foreach (Pending p in invokes.ToList())
				if (Time.time >= p.due) {
					invokes.Remove(p);
					Send(p.owner, p.method);
				}
			GUI.labels.Clear();
			foreach (MonoBehaviour b in Behaviours())
				if (b.started && b.enabled) Send(b, "OnGUI");
			foreach (Pending p in destroys.ToList())
				if (Time.time >= p.due) {
					destroys.Remove(p);
					Remove(p.obj);
				}
			if (levelToLoad != null) {
				string level = levelToLoad;
				levelToLoad = null;
				foreach (GameObject g in roots.ToList())
					if (!g.kept) Remove(g);
				Load(level);
			}
			Input.Clear();
		}

		static void Physics() {
			List<Collider> colliders = Active().SelectMany(g => g.components.OfType<Collider>()).ToList();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			// No Rigidbody is needed here, while Unity raises trigger events only when one of the
			// pair has one.
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
					if ((colliders[i].isTrigger || colliders[j].isTrigger) && colliders[i].Overlaps(colliders[j]))
						now.Add((colliders[i], colliders[j]));
			foreach ((Collider a, Collider b) in now)
				if (!touching.Contains((a, b))) {
					foreach (MonoBehaviour m in a.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(m, "OnTriggerEnter", b);
					foreach (MonoBehaviour m in b.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(m, "OnTriggerEnter", a);
				}
			touching = now;
		}

		static void Remove(GameObject g) {
			if (g.destroyed) return;
			if (g.activeInHierarchy) Activate(g, false);
			foreach (GameObject d in Tree(g).ToList()) {
				d.destroyed = true;
				foreach (Component c in d.components) c.destroyed = true;
			}
			if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
			roots.Remove(g);
			routines.RemoveAll(p => p.owner.destroyed);
			invokes.RemoveAll(p => p.owner.destroyed);
		}

		/// <summary>Calls the host's builder for a scene; as in Unity, its objects wake once all are built.</summary>
		public static void Load(string level) {
			sceneName = level;
			loading = true;
			scenes[level]();
			loading = false;
			foreach (MonoBehaviour b in Behaviours())
				if (!b.awoken) Wake(b);
		}

		/// <summary>Runs frames for that much simulated time.</summary>
		public static void Run(float seconds) {
			float end = Time.time + seconds;
			while (Time.time < end - Time.deltaTime / 2 && !quit) Step();
		}

		/// <summary>Empties the world, persistent objects included, as a fresh start of the program would.</summary>
		public static void Reset() {
			foreach (GameObject g in roots.ToList()) Remove(g);
			destroys.Clear();
			levelToLoad = null;
			quit = false;
		}
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
	}

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	/// <summary>Only a facing direction: what LookAt, LookRotation and forward need.</summary>
	public struct Quaternion {
		internal Vector3 facing;
		public static Quaternion identity { get { return new Quaternion { facing = new Vector3(0, 0, 1) }; } }
		internal Vector3 forward { get { return facing.magnitude == 0 ? new Vector3(0, 0, 1) : facing * (1 / facing.magnitude); } }
		public static Quaternion LookRotation(Vector3 forward) { return new Quaternion { facing = forward }; }
	}

	public static class Mathf {
		// Halves go to the even number, as in Unity.
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
	}

	public static class Random {
		/// <summary>
		/// A fixed seed gives the same sequence on every run, unlike Unity, which seeds differently
		/// at each start.
		/// </summary>
		static System.Random random = new System.Random(1);
		public static int Range(int min, int max) { return random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
		public static float value { get { return (float)random.NextDouble(); } }
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color red { get { return new Color(1, 0, 0); } }
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public enum TextAnchor { UpperLeft }

	public class GUIStyleState {
		public Color textColor;
	}

	public class GUIStyle {
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI {
		/// <summary>The labels drawn in the last frame, kept for the host.</summary>
		public static readonly List<string> labels = new List<string>();
		public static void Label(Rect position, string text, GUIStyle style) { labels.Add(text); }
	}

	public static class Time {
		/// <summary>
		/// Every frame is exactly 1/60 s, unlike Unity's measured frame time.
		/// </summary>
		public static float deltaTime { get { return 1f / 60; } }
		public static float time { get; internal set; }
	}

	public enum ScreenOrientation { Portrait }

	public static class Screen {
		/// <summary>
		/// The screen size is fixed here, unlike Unity, which reports the device's real size.
		/// </summary>
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
		public static ScreenOrientation orientation { get; set; }
	}

	public enum KeyCode { Escape }

	/// <summary>The host sets a key or a tap for one frame.</summary>
	public static class Input {
		public static KeyCode? key;
		public static bool tap;
		public static Vector3 mousePosition;
		public static bool GetKeyDown(KeyCode code) { return key == code; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && tap; }
		internal static void Clear() { key = null; tap = false; }
	}

	public static class Application {
		public static void LoadLevel(string name) { World.levelToLoad = name; }
		public static void Quit() { World.quit = true; }
	}

	public static class Debug {
		/// <summary>
		/// Always false here, as in a Unity release build.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}

	public class AudioClip : Object {
		public AudioClip(string name) { this.name = name; }
	}

	public class Sprite : Object {
		public Sprite(string name) { this.name = name; }
	}

	/// <summary>Keeps what plays, so the host can print it.</summary>
	public class AudioSource : Component {
		public static readonly List<string> played = new List<string>();
		public AudioClip clip;
		public bool loop;
		public float pitch = 1f;
		public bool isPlaying { get; private set; }
		public void Play() {
			isPlaying = true;
			// isPlaying never goes back to false here, while in Unity it does once a clip that
			// does not loop ends.
			played.Add(clip.name);
		}
	}

	public class AnimationState {
		public float speed = 1f, time;
	}

	public class Animation : Component {
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public string playing;
		public AnimationState this[string name] {
			get {
				if (!states.ContainsKey(name)) states[name] = new AnimationState();
				return states[name];
			}
		}
		/// <summary>
		/// CrossFade only records the name here; nothing plays or blends as it would in Unity.
		/// </summary>
		public void CrossFade(string animation) { playing = animation; }
	}

	public class Animator : Component {
		public string playing;
		public void Play(string stateName) { playing = stateName; }
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>A real HTTP GET; a coroutine that yields it resumes when it has ended.</summary>
	public class WWW {
		Task<string> download;
		public WWW(string url) {
			download = new HttpClient { Timeout = TimeSpan.FromSeconds(10) }.GetStringAsync(url);
		}
		internal void Wait() { ((IAsyncResult)download).AsyncWaitHandle.WaitOne(); }
		public string text { get { return download.IsCompletedSuccessfully ? download.Result : string.Empty; } }
		public string error { get { return download.IsFaulted ? download.Exception.InnerException.Message : download.IsCanceled ? "timed out" : null; } }
	}

	/// <summary>Kept in a plain file, PLAYERPREFS or playerprefs.txt in the working directory.</summary>
	public static class PlayerPrefs {
		static string path;
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values() {
			string file = Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.txt";
			if (file != path) {
				path = file;
				values = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
			}
			return values;
		}

		public static string GetString(string key, string defaultValue) {
			return Values().TryGetValue(key, out string value) ? value : defaultValue;
		}
		public static int GetInt(string key, int defaultValue) { return int.Parse(GetString(key, defaultValue.ToString())); }
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
		public static void SetString(string key, string value) {
			Values()[key] = value;
			// The file is rewritten on every set, where Unity writes prefs on quit or on Save.
			File.WriteAllLines(path, values.Select(p => p.Key + "\t" + p.Value));
		}
	}

	/// <summary>The platform's sign-in and scores; signing in works only once Play Games is activated.</summary>
	public static class Social {
		public static bool playGamesActive;
		public static readonly SocialPlatforms.LocalUser localUser = new SocialPlatforms.LocalUser();

		public static void ReportScore(long score, string board, Action<bool> callback) {
			Console.WriteLine("Social: score " + score + " to " + board);
			callback(localUser.authenticated);
		}
		public static void ReportProgress(string achievement, double progress, Action<bool> callback) {
			Console.WriteLine("Social: achievement " + achievement);
			callback(localUser.authenticated);
		}
		public static void ShowLeaderboardUI() { Console.WriteLine("Social: leaderboards shown"); }
	}
}

namespace UnityEngine.SocialPlatforms {
	public class LocalUser {
		public bool authenticated { get; private set; }
		public void Authenticate(Action<bool> callback) {
			authenticated = Social.playGamesActive;
			Console.WriteLine("Social: sign-in " + (authenticated ? "succeeded" : "failed"));
			callback(authenticated);
		}
	}
}
