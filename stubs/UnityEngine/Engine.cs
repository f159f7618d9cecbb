// A plain stand-in for the Unity engine: the frame loop, messages, coroutines, Instantiate and
// Destroy, scene loading and the sphere-overlap physics that the project's scripts rest on, and the
// Host class through which the host program (example/) plays the Unity player's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done;
		internal Type waitingFor; // null: the next update stage
		internal float until;
		internal Coroutine nested;
		internal long since;
	}

	// What the host program calls to play the Unity player's part.
	public static class Host
	{
		static HashSet<KeyCode> pendingDown = new HashSet<KeyCode>();
		static HashSet<KeyCode> pendingUp = new HashSet<KeyCode>();
		static HashSet<KeyCode> releaseLater = new HashSet<KeyCode>();
		static Vector2? pendingClick;

		/// <summary>
		/// Each Frame advances game time by a fixed 0.02 s times the time scale, unlike Unity,
		/// where deltaTime follows real frame time.
		/// </summary>
		const float frameStep = 0.02f;
		public static List<Exception> Errors = new List<Exception>();

		public static bool HasQuit { get { return Engine.quit; } }
		public static int GLSegments { get { return Engine.lastSegments; } }
		public static List<string> GuiRecords { get { return new List<string>(GUI.records); } }

		public static void Seed(int seed) { Random.InitState(seed); }
		public static void SetLayerName(int layer, string name) { LayerMask.names[name] = layer; }
		public static void RegisterScene(string name, Action loader) { Engine.loaders[name] = loader; }

		// A GameObject that is a prefab: never in the scene, no messages, found by no Find.
		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.isPrefab = true;
			return go;
		}

		// The key goes down in the next frame and up in the one after.
		public static void Key(KeyCode key) { pendingDown.Add(key); releaseLater.Add(key); }
		public static void Hold(KeyCode key) { pendingDown.Add(key); }
		public static void Release(KeyCode key) { pendingUp.Add(key); }
		public static void Click(float x, float y) { pendingClick = new Vector2(x, y); }

		public static void Frame()
		{
			Input.down = pendingDown;
			Input.up = pendingUp;
			pendingDown = new HashSet<KeyCode>();
			pendingUp = releaseLater;
			releaseLater = new HashSet<KeyCode>();
			GUI.click = pendingClick;
			pendingClick = null;
			Engine.Frame(frameStep);
		}
	}

	internal static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static Dictionary<string, Action> loaders = new Dictionary<string, Action>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static HashSet<long> touching = new HashSet<long>();
		static Dictionary<long, Collider[]> pairs = new Dictionary<long, Collider[]>();
		static bool loading;
		static bool inFrame;
		static string pendingLevel;
		static long tick;
		internal static bool quit;
		internal static int lastSegments;

		internal static List<GameObject> SceneObjects(bool activeOnly)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in objects)
				if (go.InScene && (!activeOnly || go.activeInHierarchy)) found.Add(go);
			return found;
		}

		static List<MonoBehaviour> Behaviours(bool enabledOnly)
		{
			List<MonoBehaviour> found = new List<MonoBehaviour>();
			foreach (GameObject go in SceneObjects(true))
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour && (!enabledOnly || ((MonoBehaviour)c).enabled)) found.Add((MonoBehaviour)c);
			return found;
		}

		/// <summary>
		/// Each frame here sends only Start, Update, OnPostRender and OnGUI, OnGUI once; Unity also
		/// sends FixedUpdate and LateUpdate, which this stub never calls, and may call OnGUI
		/// several times a frame.
		/// </summary>
		internal static void Frame(float step)
		{
			inFrame = true;
			Time.deltaTime = step * Time.timeScale;
			Time.time += Time.deltaTime;

			foreach (MonoBehaviour b in Behaviours(true))
				if (!b.started && !b.destroyed) {
					b.started = true;
					object result = Send(b, "Start");
					if (result is IEnumerator) StartCoroutine(b, (IEnumerator)result);
				}

			if (Time.timeScale > 0) {
				Physics(Time.deltaTime);
				Resume(typeof(WaitForFixedUpdate));
			}

			foreach (MonoBehaviour b in Behaviours(true)) if (!b.destroyed) Send(b, "Update");
			Resume(null);

			GL.segments = 0;
			foreach (Camera camera in Object.FindObjectsOfType(typeof(Camera)))
				foreach (Component c in camera.gameObject.components.ToArray())
					if (c is MonoBehaviour && !c.destroyed) Send((MonoBehaviour)c, "OnPostRender");
			lastSegments = GL.segments;

			GUI.NewFrame();
			foreach (MonoBehaviour b in Behaviours(true)) if (!b.destroyed) Send(b, "OnGUI");

			Resume(typeof(WaitForEndOfFrame));
			// Destroyed objects go at the end of the frame, after OnGUI; Unity removes them after
			// the current Update loop, before rendering.
			DestroyDue();
			inFrame = false;
			if (pendingLevel != null) {
				string level = pendingLevel;
				pendingLevel = null;
				LoadLevel(level);
			}
		}

		// A message is looked up by name along the class chain, most derived first, private ones
		// included; an exception it throws is printed and the frame goes on.
		internal static object Send(MonoBehaviour b, string message, params object[] args)
		{
			string key = b.GetType().FullName + "." + message;
			MethodInfo method;
			if (!methods.TryGetValue(key, out method)) {
				for (Type t = b.GetType(); t != null && method == null; t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == message && m.GetParameters().Length == args.Length) { method = m; break; }
				methods[key] = method;
			}
			if (method == null) return null;
			try {
				return method.Invoke(b, args);
			} catch (TargetInvocationException e) {
				Report(e.InnerException);
				return null;
			}
		}

		static void Report(Exception e)
		{
			Host.Errors.Add(e);
			Console.WriteLine(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace.Split("\n   at InvokeStub_")[0]);
		}

		internal static void AwakeIfReady(GameObject go)
		{
			if (loading || !go.InScene || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.awoken && !b.destroyed) {
					b.awoken = true;
					Send(b, "Awake");
				}
			}
			foreach (Transform child in go.transform) AwakeIfReady(child.gameObject);
		}

		// Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { routine = routine, owner = owner };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			try {
				if (!c.routine.MoveNext()) { c.done = true; return; }
			} catch (Exception e) {
				Report(e);
				c.done = true;
				return;
			}
			object current = c.routine.Current;
			c.since = tick;
			c.nested = current as Coroutine;
			c.until = current is WaitForSeconds ? Time.time + ((WaitForSeconds)current).seconds : 0;
			c.waitingFor = current is WaitForFixedUpdate || current is WaitForEndOfFrame ? current.GetType() : null;
		}

		static void Resume(Type stage)
		{
			tick++;
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.done || c.owner.destroyed || c.waitingFor != stage || c.since >= tick) continue;
				if (stage == null && (Time.time < c.until || (c.nested != null && !c.nested.done))) continue;
				Advance(c);
			}
			coroutines.RemoveAll(c => c.done || c.owner.destroyed);
		}

		// Instantiate and Destroy

		internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			GameObject source = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = Clone(source, copies);
			copy.transform.localPosition = placed ? position : source.transform.position;
			copy.transform.localRotation = placed ? rotation : source.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in copies)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, copies);
			AwakeIfReady(copy);
			return copies[original];
		}

		static GameObject Clone(GameObject source, Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.active = source.active;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			copies[source] = copy;
			copies[source.transform] = copy.transform;
			foreach (Component c in source.components)
				if (!(c is Transform) && !c.destroyed) {
					Component made = (Component)Activator.CreateInstance(c.GetType(), true);
					copy.Attach(made);
					copies[c] = made;
				}
			foreach (Transform child in source.transform)
				Clone(child.gameObject, copies).transform.SetParentKeepingLocal(copy.transform);
			return copy;
		}

		// Public and [SerializeField] fields are copied; a reference into the copied hierarchy points
		// at its copy, any other stays; a material is the copy's own.
		static void CopyFields(Object source, Object copy, Dictionary<Object, Object> copies)
		{
			for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
					object value = f.GetValue(source);
					Object mapped;
					if (value is Material) value = new Material((Material)value);
					else if (value is Object && copies.TryGetValue((Object)value, out mapped)) value = mapped;
					f.SetValue(copy, value);
				}
		}

		internal static void Destroy(Object obj, float delay)
		{
			if (!ReferenceEquals(obj, null)) toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));

		}

		static void DestroyDue()
		{
			for (bool any = true; any; ) {
				any = false;
				foreach (KeyValuePair<Object, float> pending in toDestroy.ToArray())
					if (pending.Value <= Time.time) {
						toDestroy.Remove(pending);
						DestroyNow(pending.Key);
						any = true;
					}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null) {
				go.destroyed = true;
				foreach (Transform child in go.transform) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray())
					if (c is Transform) c.destroyed = true;
					else DestroyNow(c);
				go.transform.SetParentKeepingLocal(null);
				objects.Remove(go);
			} else if (obj is Transform) {
				DestroyNow(((Transform)obj).gameObject);
			} else if (obj is Component) {
				Component c = (Component)obj;
				if (c is MonoBehaviour && ((MonoBehaviour)c).awoken) Send((MonoBehaviour)c, "OnDestroy");
				c.owner.components.Remove(c);
			}
			obj.destroyed = true;
		}

		// Scene loading and quitting

		internal static void LoadLevel(string name)
		{
			if (inFrame) { pendingLevel = name; return; }
			foreach (GameObject go in SceneObjects(false))
				if (go.transform.parent == null) DestroyNow(go);
			toDestroy.Clear();
			loading = true;
			try {
				loaders[name]();
			} finally {
				loading = false;
			}
			foreach (GameObject go in SceneObjects(false))
				if (go.transform.parent == null) AwakeIfReady(go);
		}

		internal static void Quit()
		{
			foreach (GameObject go in SceneObjects(false))
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour) Send((MonoBehaviour)c, "OnApplicationQuit");
			quit = true;
		}

		// Physics: rigidbodies move by their velocity, then overlapping spheres start touching.

		static void Physics(float dt)
		{
			// Physics runs once a frame on the frame's time step, not at a fixed rate; bodies get
			// no gravity, unlike a Unity Rigidbody, which uses gravity by default, and touching
			// bodies are not pushed apart. Only sphere colliders take part, and only the enter
			// messages and OnTriggerExit are sent; Unity also sends OnCollisionStay,
			// OnCollisionExit and OnTriggerStay.
			List<SphereCollider> colliders = new List<SphereCollider>();
			List<Vector3> centres = new List<Vector3>();
			List<float> radii = new List<float>();
			foreach (GameObject go in SceneObjects(true)) {
				Rigidbody body = go.GetComponent<Rigidbody>();
				if (body != null) {
					go.transform.position += body.velocity * dt;
					Vector3 turn = body.angularVelocity * (dt * 57.29578f);
					go.transform.Rotate(turn.x, turn.y, turn.z);
				}
				foreach (SphereCollider c in go.GetComponents<SphereCollider>()) {
					Vector3 s = go.transform.lossyScale;
					colliders.Add(c);
					centres.Add(go.transform.position);
					radii.Add(c.radius * Mathf.Max(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
				}
			}
			HashSet<long> now = new HashSet<long>();
			for (int i = 0; i < colliders.Count; i++) {
				if (colliders[i].GetComponent<Rigidbody>() == null) continue;
				for (int j = 0; j < colliders.Count; j++) {
					Collider a = colliders[i], b = colliders[j];
					if (a.gameObject == b.gameObject || (j < i && b.GetComponent<Rigidbody>() != null)) continue;
					float reach = radii[i] + radii[j];
					if ((centres[i] - centres[j]).sqrMagnitude >= reach * reach) continue;
					long key = Math.Min(a.id, b.id) * 4294967296L + Math.Max(a.id, b.id);
					now.Add(key);
					pairs[key] = new Collider[] { a, b };
					if (!touching.Contains(key)) Touch(a, b, a.isTrigger || b.isTrigger ? "OnTriggerEnter" : "OnCollisionEnter");
				}
			}
			foreach (long key in touching)
				if (!now.Contains(key)) {
					Collider[] pair = pairs[key];
					pairs.Remove(key);
					if ((pair[0].isTrigger || pair[1].isTrigger) && pair[0] != null && pair[1] != null
						&& pair[0].gameObject.activeInHierarchy && pair[1].gameObject.activeInHierarchy)
						Touch(pair[0], pair[1], "OnTriggerExit");
				}
			touching = now;
		}

		static void Touch(Collider a, Collider b, string message)
		{
			bool trigger = message != "OnCollisionEnter";
			foreach (Component c in a.gameObject.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) Send((MonoBehaviour)c, message, trigger ? (object)b : new Collision(b));
			foreach (Component c in b.gameObject.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) Send((MonoBehaviour)c, message, trigger ? (object)a : new Collision(a));
		}
	}
}
