// A plain stand-in for the Unity engine, the host of the scripts in src/: only the members that
// they call, box physics, and Host, which loads a scene built in code and runs its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 down => new Vector3(0, -1, 0);
		public float this[int i] => i == 0 ? x : i == 1 ? y : z;
		public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
		public Vector3 normalized => this / magnitude;
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
		public static Vector3 operator /(Vector3 a, float f) => a * (1 / f);
		public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Quaternion {
		public float x, y, z, w;
		internal static Quaternion Turn(Vector3 v) {
			float a = v.magnitude, s = MathF.Sin(a / 2) / Math.Max(a, 1e-9f);
			return new Quaternion { x = v.x * s, y = v.y * s, z = v.z * s, w = MathF.Cos(a / 2) };
		}
		public static Quaternion Euler(float x, float y, float z) {
			float d = Mathf.PI / 180;
			return Turn(new Vector3(0, y * d, 0)) * Turn(new Vector3(x * d, 0, 0)) * Turn(new Vector3(0, 0, z * d));
		}
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion {
			x = a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			y = a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			z = a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			w = a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z };
		public static Vector3 operator *(Quaternion q, Vector3 v) {
			var u = new Vector3(q.x, q.y, q.z);
			var t = Vector3.Cross(u, v) * 2;
			return v + t * q.w + Vector3.Cross(u, t);
		}
	}

	public static class Mathf {
		public const float PI = MathF.PI;
		public static float Abs(float f) => MathF.Abs(f);
		public static float Sin(float f) => MathF.Sin(f);
	}

	public struct Color {
		public float r, g, b;
		public static Color red => new Color { r = 1 };
		public static Color green => new Color { g = 1 };
		public override string ToString() => $"RGB({r}, {g}, {b})";
	}

	public class Object {
		public static implicit operator bool(Object o) => o != null;

		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
			var clone = Copy(original.transform, null, position, rotation);
			foreach(var script in clone.transform.GetComponentsInChildren<MonoBehaviour>()) Host.Send(script, "Awake");
			return clone;
		}
		static GameObject Copy(Transform original, Transform parent, Vector3 position, Quaternion rotation) {
			var copy = new GameObject { layer = original.gameObject.layer };
			copy.transform.SetParent(parent);
			copy.transform.localPosition = position;
			copy.transform.localRotation = rotation;
			copy.transform.localScale = original.localScale;
			foreach(var component in original.gameObject.components) {
				// Components are copied with MemberwiseClone, so fields that point into the
				// original hierarchy keep pointing there, unlike Unity, which redirects such
				// references to the matching parts of the copy.
				var clone = (Component)component.MemberwiseClone();
				clone.gameObject = copy;
				copy.components.Add(clone);
			}
			foreach(Transform child in original) Copy(child, copy.transform, child.localPosition, child.localRotation);
			return copy;
		}

		/// <summary>
		/// A GameObject passed here is left in place and a component is removed at once, unlike
		/// Unity, which destroys whole GameObjects and delays destruction until after the current
		/// update.
		/// </summary>
		public static void Destroy(Object obj) => (obj as Component)?.gameObject.components.Remove((Component)obj);

		public static T[] FindObjectsOfType<T>() => Host.objects.SelectMany(g => g.components).OfType<T>().ToArray();
	}

	public class GameObject : Object {
		public int layer;
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();

		public GameObject() {
			transform = new Transform { gameObject = this };
			Host.objects.Add(this);
		}
		public T AddComponent<T>() where T : Component, new() {
			var c = new T { gameObject = this };
			components.Add(c);
			return c;
		}
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
			gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
	}

	public class MonoBehaviour : Component {
		public static void print(object message) => Console.WriteLine(message);
	}

	public class Transform : Component, IEnumerable {
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.Euler(0, 0, 0);
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent { get; private set; }
		public void SetParent(Transform parent) => (this.parent = parent)?.children.Add(this);
		public Vector3 position {
			get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
			set => localPosition = value; // only objects without a parent are moved
		}
		public Quaternion rotation => parent == null ? localRotation : parent.rotation * localRotation;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.GetEnumerator();
	}

	public class Rigidbody : Component {
		public float mass = 1, drag;
		internal Vector3 velocity, angularVelocity, force, torque;
		internal List<Collider> contacts = new List<Collider>();

		public void AddForce(Vector3 force) => this.force += force;
		// Also turns the body, as if its mass were one unit from its position.
		public void AddForceAtPosition(Vector3 force, Vector3 position) {
			AddForce(force);
			torque += Vector3.Cross(position - transform.position, force);
		}
	}

	public class ParticleSystem : Component {
		public bool enableEmission;
	}

	public class Material : Object {
		public Color color = new Color { r = 1, g = 1, b = 1 };
	}

	public class Renderer : Component {
		public Material material = new Material();
	}

	public class MeshRenderer : Renderer { }

	// A box of the given size around its object, never turned.
	public class Collider : Component {
		public Vector3 size = new Vector3(1, 1, 1);
	}

	public struct RaycastHit {
		public Collider collider;
		public float distance;
	}

	public class Collision {
		public GameObject gameObject;
		public Vector3 relativeVelocity;
	}

	public struct LayerMask {
		static readonly string[] layers = { "Default", "Burnables" };
		int mask;
		public static int NameToLayer(string name) => Array.IndexOf(layers, name);
		public static int GetMask(string name) => 1 << NameToLayer(name);
		public static implicit operator int(LayerMask m) => m.mask;
		public static implicit operator LayerMask(int mask) => new LayerMask { mask = mask };
	}

	public enum KeyCode { W, A, S, D, Space, Escape }

	public static class Input {
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), before = held;
		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
	}

	public static class Time {
		public static float deltaTime, timeScale = 1;
	}

	public static class Physics {
		/// <summary>
		/// A ray that starts inside a box hits it at distance 0, and distances are counted in
		/// lengths of direction, unlike Unity, which ignores colliders containing the origin and
		/// normalizes the direction; the hits also come back sorted, which Unity does not promise.
		/// </summary>
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) {
			var hits = new List<RaycastHit>();
			foreach(var box in Object.FindObjectsOfType<Collider>().Where(b => (layerMask >> b.gameObject.layer & 1) != 0)) {
				var low = box.transform.position - box.size / 2;
				float near = 0, far = maxDistance;
				for(int i = 0; i < 3; i++) {
					float a = (low[i] - origin[i]) / direction[i], b = (low[i] + box.size[i] - origin[i]) / direction[i];
					near = MathF.Max(near, MathF.Min(a, b));
					far = MathF.Min(far, MathF.Max(a, b));
				}
				if(near <= far) hits.Add(new RaycastHit { collider = box, distance = near });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
			(hitInfo = RaycastAll(origin, direction, maxDistance, layerMask).FirstOrDefault()).collider != null;

		// A step into another box is not made and stops the body.
		internal static void Simulate(float dt) {
			var boxes = Object.FindObjectsOfType<Collider>();
			foreach(var body in Object.FindObjectsOfType<Rigidbody>()) {
				float damping = MathF.Max(0, 1 - body.drag * dt);
				body.velocity = (body.velocity + (body.force / body.mass + new Vector3(0, -9.81f, 0)) * dt) * damping;
				body.angularVelocity = (body.angularVelocity + body.torque / body.mass * dt) * damping;
				body.force = body.torque = Vector3.zero;
				var t = body.transform;
				t.localRotation = Quaternion.Turn(body.angularVelocity * dt) * t.localRotation;
				var own = body.GetComponent<Collider>();
				var next = t.position + body.velocity * dt;
				var touched = boxes.Where(box => box != own && Enumerable.Range(0, 3).All(i =>
					MathF.Abs(box.transform.position[i] - next[i]) < (box.size[i] + own.size[i]) / 2)).ToList();
				// Collision messages go only to the moving body's scripts and no OnCollisionExit
				// is sent, whereas Unity also notifies the object that was hit and reports exits.
				foreach(var box in touched)
					foreach(var script in body.gameObject.components.OfType<MonoBehaviour>())
						Host.Send(script, body.contacts.Contains(box) ? "OnCollisionStay" : "OnCollisionEnter", new Collision { gameObject = box.gameObject, relativeVelocity = body.velocity });
				if(touched.Count == 0) t.position = next;
				else body.velocity = Vector3.zero;
				body.contacts = touched;
			}
		}
	}

	public static class Host {
		internal static List<GameObject> objects = new List<GameObject>();

		public static void Load(Action build) {
			objects.Clear();
			build();
			Send("Awake");
		}

		// Takes the object out of the scene, as a prefab.
		public static void Prefab(GameObject g) {
			objects.Remove(g);
			foreach(Transform child in g.transform) Prefab(child.gameObject);
		}

		/// <summary>
		/// Exactly one FixedUpdate and one 0.02-second physics step run per frame, whereas Unity
		/// runs as many fixed steps as the elapsed scaled time needs.
		/// </summary>
		public static void Frame(params KeyCode[] keys) {
			Input.before = Input.held;
			Input.held = new HashSet<KeyCode>(keys);
			if(Time.timeScale > 0) {
				Send("FixedUpdate");
				Physics.Simulate(0.02f);
			}
			Time.deltaTime = 0.02f * Time.timeScale;
			Send("Update");
		}

		static void Send(string message) => Array.ForEach(Object.FindObjectsOfType<MonoBehaviour>(), script => Send(script, message));

		internal static void Send(MonoBehaviour script, string message, params object[] args) =>
			script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, args);
	}
}
