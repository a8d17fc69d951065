// Stand-in for the Unity engine, not Unity's code: objects, components and scripts run on simulated
// 1/60 s frames with plain box physics. Only what the game's scripts call, plus Engine for the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;
		internal bool destroyed;

		// As in Unity, a destroyed object equals null.
		static bool gone(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b) => gone(a) ? gone(b) : !gone(b) && ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);

		/// <summary>
		/// Components are copied field by field, so arrays and other references a script holds stay
		/// shared with the prefab, and rotation is ignored; Unity applies the rotation and gives
		/// the copy its own serialized arrays.
		/// </summary>
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
			GameObject copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
			copy.components.Clear();
			foreach (Component c in original.components) copy.add(c.clone());
			copy.transform.position = position;
			foreach (MonoBehaviour b in copy.components.OfType<MonoBehaviour>().ToList()) Engine.Call(b, "Awake");
			return copy;
		}

		/// <summary>
		/// Components of every active object, in creation order; Unity does not promise any order.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Object =>
			Engine.objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<T>().ToArray();

		public static void DontDestroyOnLoad(Object target) => (target as GameObject ?? ((Component)target).gameObject).kept = true;
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool kept, prefab;
		public string tag = "Untagged";
		public Transform transform;
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool prefab) {
			this.name = name;
			this.prefab = prefab;
			transform = AddComponent<Transform>();
			if (!prefab) Engine.objects.Add(this);
		}

		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.activeSelf && o.name == name);
		/// <summary>
		/// Only a flag here: no OnEnable or OnDisable runs, unlike Unity, which calls them on each
		/// change.
		/// </summary>
		public void SetActive(bool value) => activeSelf = value;
		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

		// Awake runs when a component is added, but not on a prefab's until Instantiate copies it.
		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			add(c);
			if (!prefab) Engine.Call(c, "Awake");
			return c;
		}
		internal void add(Component c) {
			c.gameObject = this;
			components.Add(c);
			if (c is Transform t) transform = t;
		}

		public void SendMessage(string methodName) {
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) Engine.Call(b, methodName);
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		internal Component clone() => (Component)MemberwiseClone();
	}

	public enum Space { World, Self }

	public class Transform : Component {
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Vector3 eulerAngles;	// the angles turned so far, not wrapped to 0..360

		/// <summary>
		/// relativeTo is ignored and the angles are simply added, whereas Unity turns about the
		/// local or world axes it names.
		/// </summary>
		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) => eulerAngles += eulers;
	}

	public class MonoBehaviour : Component {
		internal bool started;

		public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));

		// Runs to the first yield at once, as in Unity; `yield return` of another coroutine waits for it.
		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine c = new Coroutine { owner = this, routine = routine };
			Engine.step(c);
			if (!c.done) Engine.coroutines.Add(c);
			return c;
		}
	}

	public class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
	}

	/// <summary>The host's side: the frames, the finger and the scenes.</summary>
	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<(MonoBehaviour b, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static string pendingScene;
		static int frames;

		/// <summary>Called with the scene's name when LoadScene asks for it.</summary>
		public static Action<string> buildScene;

		/// <summary>An object kept outside the scene, for Instantiate to copy.</summary>
		public static GameObject Prefab(string name) => new GameObject(name, true);

		public static void Reset() {
			foreach (GameObject o in objects.ToList()) Destroy(o);
			invokes.Clear();
			coroutines.Clear();
			frames = 0;
			Time.time = 0;
			Input.touch = null;
			pendingScene = null;
			SceneManagement.SceneManager.active = "";
		}

		public static void Touch(float x, float y, bool overUI = false) {
			Input.touch = new Touch { phase = TouchPhase.Began, position = new Vector2(x, y) };
			Input.overUI = overUI;
		}
		public static void Move(float x, float y) => Input.touch = new Touch { phase = TouchPhase.Moved, position = new Vector2(x, y) };
		public static void Lift() {
			if (Input.touch is Touch t) Input.touch = new Touch { phase = TouchPhase.Ended, position = t.position };
		}

		public static void Run(float seconds) {
			for (int i = 0; i < Math.Round(seconds * 60); i++) Frame();
		}

		public static void Frame() {
			Time.time = ++frames * Time.deltaTime;
			foreach (MonoBehaviour b in live().Where(b => !b.started)) {
				b.started = true;
				Call(b, "Start");
			}
			foreach (MonoBehaviour b in live().Where(b => b.started)) Call(b, "FixedUpdate");
			physics();
			foreach (MonoBehaviour b in live().Where(b => b.started)) Call(b, "Update");
			foreach (var i in invokes.Where(i => i.at <= Time.time + 0.0001f).ToList()) {
				invokes.Remove(i);
				if (!i.b.destroyed) Call(i.b, i.method);
			}
			foreach (Coroutine c in coroutines.ToList()) {
				if (c.owner.destroyed) c.done = true;
				else step(c);
			}
			coroutines.RemoveAll(c => c.done);
			if (Input.touch is Touch t) Input.touch = t.phase == TouchPhase.Ended ? null : new Touch { phase = TouchPhase.Stationary, position = t.position };
			if (pendingScene != null) load();
		}

		static MonoBehaviour[] live() => Object.FindObjectsOfType<MonoBehaviour>();

		static void load() {
			foreach (GameObject o in objects.Where(o => !o.kept).ToList()) Destroy(o);
			SceneManagement.SceneManager.active = pendingScene;
			pendingScene = null;
			buildScene?.Invoke(SceneManagement.SceneManager.active);
		}

		internal static void Destroy(Object o) {
			o.destroyed = true;
			if (o is Component c) c.gameObject.components.Remove(c);
			if (o is GameObject g) {
				objects.Remove(g);
				foreach (Component k in g.components) k.destroyed = true;
			}
		}

		internal static void step(Coroutine c) {
			if (c.routine.Current is Coroutine wait && !wait.done) return;
			bool more = false;
			run(() => more = c.routine.MoveNext());
			c.done = !more;
		}

		// Messages find methods by name, private ones too, as in Unity.
		internal static void Call(Component c, string method, object arg = null) {
			MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null) run(() => m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }));
		}

		// An exception from a script is printed and play goes on.
		static void run(Action a) {
			try { a(); }
			catch (Exception e) { Console.WriteLine(e is TargetInvocationException t ? t.InnerException : e); }
		}

		// A falling body comes to rest on the first box it meets; one at rest for half a second sleeps.
		static void physics() {
			float dt = Time.deltaTime;
			List<Rigidbody2D> bodies = Object.FindObjectsOfType<Rigidbody2D>().Where(r => r.GetComponent<SpriteRenderer>() != null).ToList();
			foreach (Rigidbody2D rb in bodies) {
				if (rb.isKinematic || !rb.simulated || rb.sleeping) continue;
				if (rb.resting) {
					rb.sleeping = (rb.restTime += dt) >= 0.5f;
					continue;
				}
				Vector3 size = rb.GetComponent<SpriteRenderer>().bounds.size, p = rb.transform.position;
				float bottom = p.y - size.y / 2, top = float.MinValue;
				rb.velocity.y -= 9.81f * dt;
				p.x += rb.velocity.x * dt;
				p.y += rb.velocity.y * dt;
				Rigidbody2D hit = null;
				foreach (Rigidbody2D o in bodies.Where(o => o != rb)) {
					Vector3 os = o.GetComponent<SpriteRenderer>().bounds.size, op = o.transform.position;
					float oTop = op.y + os.y / 2;
					if (Math.Abs(op.x - p.x) < (os.x + size.x) / 2 && oTop <= bottom + 0.0001f && oTop > p.y - size.y / 2 && oTop > top) {
						hit = o;
						top = oTop;
					}
				}
				if (hit != null) {
					p.y = top + size.y / 2;
					rb.velocity = Vector2.zero;
					rb.resting = true;
					rb.restTime = 0;
				}
				rb.transform.position = p;
				if (hit != null) {
					collide(rb.gameObject, hit.gameObject);
					collide(hit.gameObject, rb.gameObject);
				}
			}
		}

		static void collide(GameObject a, GameObject b) {
			foreach (MonoBehaviour m in a.components.OfType<MonoBehaviour>().ToList()) Call(m, "OnCollisionEnter2D", new Collision2D { gameObject = b });
		}
	}
}
