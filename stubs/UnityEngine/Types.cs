// Stand-in for the Unity engine, not Unity's code: its values, the camera, screen, clock, finger,
// sprites, bodies, sound, web requests, UI and scenes, as far as the game's scripts use them.
using System;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2(0, 0);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	}

	public struct Quaternion {
		public static Quaternion identity => new Quaternion();
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public Vector2 position => new Vector2(x, y);
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Bounds {
		public Vector3 size;
	}

	public static class Screen {
		public static int width = 1080, height = 1920;
		public static Rect safeArea = new Rect(0, 0, 1080, 1920);
	}

	public static class Time {
		public static float deltaTime = 1 / 60f;
		public static float time;
	}

	public static class Application {
		public static int targetFrameRate = -1;
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Random {
		static System.Random rng = new System.Random(0);
		public static void InitState(int seed) => rng = new System.Random(seed);
		public static int Range(int min, int max) => rng.Next(min, max);
		public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public int fingerId;
		public TouchPhase phase;
		public Vector2 position;
	}

	public static class Input {
		internal static Touch? touch;
		internal static bool overUI;
		public static int touchCount => touch == null ? 0 : 1;
		// As in Unity, asking for a finger that is not down is an error.
		public static Touch GetTouch(int index) => touch ?? throw new ArgumentException("Index out of bounds.");
	}

	// Orthographic: the view is orthographicSize high on each side of the camera.
	public class Camera : Component {
		public float orthographicSize = 5;
		public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();

		public Vector3 ViewportToWorldPoint(Vector3 v) {
			Vector3 p = transform.position;
			float w = orthographicSize * Screen.width / Screen.height;
			return new Vector3(p.x + (v.x * 2 - 1) * w, p.y + (v.y * 2 - 1) * orthographicSize, p.z + v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
	}

	public class RectTransform : Component {
		public Vector2 sizeDelta;
	}

	public class Texture2D : Object {
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	// 100 pixels a unit.
	public class Sprite : Object {
		public Bounds bounds;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
			new Sprite { bounds = new Bounds { size = new Vector3(rect.width / 100, rect.height / 100, 0) } };
	}

	public class SpriteRenderer : Component {
		public Sprite sprite;
		// The sprite's box as scaled in the world.
		public Bounds bounds {
			get {
				Vector3 s = transform.localScale;
				return new Bounds { size = new Vector3(sprite.bounds.size.x * Math.Abs(s.x), sprite.bounds.size.y * Math.Abs(s.y), 0) };
			}
		}
	}

	public enum RigidbodyConstraints2D { None, FreezeRotation = 4 }

	public class Rigidbody2D : Component {
		bool kinematic;
		internal bool sleeping, resting;
		internal float restTime;
		public Vector2 velocity;
		public bool simulated = true;
		public RigidbodyConstraints2D constraints;

		// Making a body non-kinematic wakes it.
		public bool isKinematic {
			get => kinematic;
			set {
				kinematic = value;
				if (!value) sleeping = resting = false;
			}
		}
		public bool IsSleeping() => sleeping && simulated;
	}

	public class Collision2D {
		public GameObject gameObject;
	}

	// Nothing is heard: a source only keeps what it plays.
	public class AudioClip : Object { }

	public class AudioSource : Component {
		public AudioClip clip;
		public bool loop, isPlaying;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void PlayOneShot(AudioClip clip) { }
	}

	// A real HTTP GET, finished when made.
	public class WWW {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
		public string error, text = "";
		byte[] bytes = new byte[0];
		public bool isDone => true;

		public WWW(string url) {
			try {
				HttpResponseMessage r = client.GetAsync(url).Result;
				bytes = r.Content.ReadAsByteArrayAsync().Result;
				text = Encoding.UTF8.GetString(bytes);
				if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
			} catch (Exception e) {
				error = e.GetBaseException().Message;
			}
		}

		// Only a PNG's size is read, from its header.
		public Texture2D texture => new Texture2D(bigEndian(16), bigEndian(20));
		int bigEndian(int at) => bytes.Skip(at).Take(4).Aggregate(0, (n, b) => n << 8 | b);
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text;
	}

	public class Image : Component {
		public Sprite sprite;
		public Color color = new Color(1, 1, 1, 1);
	}
}

namespace UnityEngine.EventSystems {
	public class EventSystem {
		public static EventSystem current = new EventSystem();
		// Whether the host put the finger down on a UI button.
		public bool IsPointerOverGameObject(int pointerId) => Input.touch != null && Input.overUI;
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public string name;
	}

	// A load happens at the end of the frame: what is not kept goes, and the host builds the scene.
	public static class SceneManager {
		internal static string active = "";
		public static Scene GetActiveScene() => new Scene { name = active };
		public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
	}
}
