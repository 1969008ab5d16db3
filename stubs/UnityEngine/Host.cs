// Stand-in for the Unity engine (the host: scene, frame loop, messages): not the real UnityEngine, a plain replacement so the game's scripts run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		// ---- what the host (example, tests) drives ----
		public static List<Touch> touches = new List<Touch>();
		public static Vector3 acceleration;
		public static Action<int> SceneLoader;
		// Exceptions thrown by the scripts' messages and coroutines: logged and kept going, as Unity does.
		public static readonly List<Exception> Errors = new List<Exception>();
		// The clips the audio sources started (Play, PlayOneShot), in order: what would be heard.
		public static readonly List<AudioClip> Played = new List<AudioClip>();

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static Dictionary<long, Collider2D[]> pairs = new Dictionary<long, Collider2D[]>();
		internal static bool started, inFrame, endPhase;
		internal static double time;
		internal static float deltaTime;
		internal static int frameCount, pendingScene = -1;

		internal class Invocation { public MonoBehaviour owner; public string method; public double at; public int frame; }

		public static void RegisterAsset(string path, Object asset)
		{
			assets[path] = asset;
			if (asset is GameObject g)
			{
				if (g.tr.parentT != null) { g.tr.parentT.children.Remove(g.tr); g.tr.parentT = null; }
				foreach (GameObject o in Subtree(g)) { o.isAsset = true; objects.Remove(o); foreach (Component c in o.comps) components.Remove(c); }
			}
		}

		// Awake for every component of the active objects, then OnEnable, as Unity loads a scene.
		public static void StartScene()
		{
			started = true;
			UpdateCanvases();
			Component[] all = components.ToArray();
			foreach (Component c in all)
				if (!c.destroyed && !c.awoken && c.go.activeInHierarchy) { c.awoken = true; Send(c, "Awake"); }
			foreach (Component c in all)
				if (!c.destroyed && !c.enabledCalled && c.go.activeInHierarchy && Enabled(c)) { c.enabledCalled = true; Send(c, "OnEnable"); }
		}

		public static void Frame()
		{
			// Every frame advances time by a fixed 1/30 second, so Time.deltaTime never varies,
			// unlike Unity, where it follows the real frame duration.
			const float dt = 1 / 30f;
			if (!started) StartScene();
			inFrame = true;
			frameCount++;
			deltaTime = dt;
			time += dt;
			UpdateCanvases();
			Component[] all = components.ToArray();
			foreach (Component c in all)
				if (Live(c) && !c.started) { c.started = true; Send(c, "Start"); }
			foreach (Component c in all)
				if (Live(c) && c.started) Send(c, "Update");
			RunCoroutines();
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.frame >= frameCount || time + 1e-5 < i.at || !i.owner || !i.owner.go.activeInHierarchy) continue;
				invokes.Remove(i);
				Call(i.owner, Magic(i.owner.GetType(), i.method), null);
			}
			foreach (Component c in all)
				if (Live(c) && c.started) Send(c, "LateUpdate");
			UpdateCanvases();
			// Trigger messages are sent once per frame, after LateUpdate, unlike Unity, where they
			// come from the physics step that runs at the fixed timestep before Update.
			Triggers();
			endPhase = true;
			RunCoroutines();
			endPhase = false;
			ProcessDestroys();
			inFrame = false;
			if (pendingScene >= 0) { int s = pendingScene; pendingScene = -1; LoadScene(s); }
		}

		public static void Run(float seconds)
		{
			double end = time + seconds - 1e-6;
			while (time < end) Frame();
		}

		// Destroys every object of the scene and every asset; resets time, input and the started flag.
		public static void Clear()
		{
			foreach (GameObject g in objects.ToArray()) if (g.tr.parentT == null) DestroyGameObject(g);
			foreach (Object a in assets.Values) { a.destroyed = true; if (a is GameObject g) foreach (GameObject o in Subtree(g)) { o.destroyed = true; foreach (Component c in o.comps) c.destroyed = true; } }
			assets.Clear(); objects.Clear(); components.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); pairs.Clear(); Physics2D.ignored.Clear();
			started = inFrame = endPhase = false;
			time = 0; deltaTime = 0; frameCount = 0; pendingScene = -1;
			touches.Clear(); acceleration = Vector3.zero; Input.lastMouse = Vector3.zero; Errors.Clear(); Played.Clear();
		}

		internal static void LoadScene(int index)
		{
			if (inFrame) { pendingScene = index; return; }
			Clear();
			SceneLoader?.Invoke(index);
			StartScene();
		}

		// ---- lifecycle ----
		static bool Enabled(Component c) => !(c is Behaviour b) || b.enabledFlag;
		static bool Live(Component c) => c is MonoBehaviour m && !m.destroyed && m.enabledFlag && m.go.activeInHierarchy;

		internal static void Attach(GameObject g, Component c)
		{
			c.go = g;
			g.comps.Add(c);
			if (!g.isAsset) components.Add(c);
		}

		internal static void ComponentAdded(Component c)
		{
			if (!started || !c.go.activeInHierarchy) return;
			c.awoken = true; Send(c, "Awake");
			if (!c.destroyed && Enabled(c) && c.go.activeInHierarchy && !c.enabledCalled) { c.enabledCalled = true; Send(c, "OnEnable"); }
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (started && b is Collider2D col && !col.enabledFlag) ExitNow(col);
			if (!started || b.destroyed || !b.go.activeInHierarchy) return;
			if (b.enabledFlag && !b.enabledCalled) { if (!b.awoken) { b.awoken = true; Send(b, "Awake"); } b.enabledCalled = true; Send(b, "OnEnable"); }
			else if (!b.enabledFlag && b.enabledCalled) { b.enabledCalled = false; Send(b, "OnDisable"); }
		}

		internal static void SetActive(GameObject g, bool value)
		{
			if (g.active == value) return;
			bool was = g.activeInHierarchy;
			g.active = value;
			HierarchyChanged(g, was);
		}

		static void HierarchyChanged(GameObject g, bool was)
		{
			bool now = g.activeInHierarchy;
			if (!started || was == now) return;
			if (now) Activate(g); else Deactivate(g);
		}

		static void Activate(GameObject g)
		{
			if (!g.activeInHierarchy) return;
			foreach (Component c in g.comps.ToArray())
			{
				if (c.destroyed || !g.activeInHierarchy) continue;
				if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
				if (!c.destroyed && !c.enabledCalled && Enabled(c) && g.activeInHierarchy) { c.enabledCalled = true; Send(c, "OnEnable"); }
			}
			foreach (Transform ch in g.tr.children.ToArray()) Activate(ch.go);
		}

		// OnDisable on the subtree, and its coroutines stop, as Unity does.
		static void Deactivate(GameObject g)
		{
			foreach (GameObject o in Subtree(g))
				foreach (Component c in o.comps.ToArray())
					if (c.enabledCalled) { c.enabledCalled = false; Send(c, "OnDisable"); }
			foreach (Coroutine co in coroutines) if (co.owner.destroyed || !co.owner.go.activeInHierarchy) co.done = true;
		}

		internal static void SetParent(Transform t, Transform p, bool worldStays)
		{
			if (t.parentT == p) return;
			bool was = t.go.activeInHierarchy;
			Vector3 pos = t.position, scale = t.lossyScale;
			Quaternion rot = t.rotation;
			t.parentT?.children.Remove(t);
			t.parentT = p;
			p?.children.Add(t);
			if (worldStays)
			{
				t.position = pos; t.rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				t.ls = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
			}
			HierarchyChanged(t.go, was);
		}

		internal static List<GameObject> Subtree(GameObject g)
		{
			List<GameObject> r = new List<GameObject> { g };
			for (int i = 0; i < r.Count; i++) foreach (Transform c in r[i].tr.children) r.Add(c.go);
			return r;
		}

		// ---- destroy ----
		internal static void Destroy(Object o)
		{
			if (o == null || o.destroyPending) return;
			o.destroyPending = true;
			destroyQueue.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			if (o is GameObject g) DestroyGameObject(g);
			else if (o is Transform t) DestroyGameObject(t.go);
			else if (o is Component c) DestroyComponent(c);
			else o.destroyed = true;
		}

		static void ProcessDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] q = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in q) DestroyNow(o);
			}
		}

		static void DestroyGameObject(GameObject g)
		{
			if (g.destroyed) return;
			List<GameObject> sub = Subtree(g);
			foreach (GameObject o in sub) foreach (Component c in o.comps.ToArray()) if (c.enabledCalled) { c.enabledCalled = false; Send(c, "OnDisable"); }
			foreach (GameObject o in sub) foreach (Component c in o.comps.ToArray()) if (c.awoken && !c.destroyed) Send(c, "OnDestroy");
			g.tr.parentT?.children.Remove(g.tr);
			foreach (GameObject o in sub)
			{
				o.destroyed = true;
				objects.Remove(o);
				foreach (Component c in o.comps) { c.destroyed = true; components.Remove(c); }
			}
			Forget();
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c.enabledCalled) { c.enabledCalled = false; Send(c, "OnDisable"); }
			if (c.awoken) Send(c, "OnDestroy");
			c.destroyed = true;
			c.go.comps.Remove(c);
			components.Remove(c);
			Forget();
		}

		static void Forget()
		{
			foreach (Coroutine co in coroutines) if (co.owner.destroyed) co.done = true;
			invokes.RemoveAll(i => i.owner.destroyed);
		}

		// ---- instantiate: copy the hierarchy, copy every field, point references inside the copy at the copy ----
		internal static Object Instantiate(Object original, Transform parent, bool place, Vector3? pos, Quaternion? rot)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original is GameObject og ? og : original is Component oc ? oc.go : null;
			if (src == null) { Object copy = (Object)Activator.CreateInstance(original.GetType(), true); CopyFields(original, copy, new Dictionary<Object, Object>()); copy.name = original.name + "(Clone)"; return copy; }
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CopyTree(src, map);
			// Every field declared below the core engine classes is copied, private and
			// non-serialized ones included, while Unity's Instantiate copies only serialized
			// fields and leaves the rest as constructors and initializers set them.
			foreach (KeyValuePair<Object, Object> kv in map) if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map);
			root.name = src.name + "(Clone)";
			Vector3 wp = src.tr.position; Quaternion wr = src.tr.rotation;
			if (parent != null) SetParent(root.tr, parent, false);
			if (place) { root.tr.position = pos.Value; root.tr.rotation = rot.Value; }
			else if (parent == null) { root.tr.position = wp; root.tr.rotation = wr; }
			if (started && root.activeInHierarchy) Activate(root);
			return original is GameObject ? root : map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject g = src.tr is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
			g.active = src.active; g.layer = src.layer; g.tag = src.tag;
			map[src] = g; map[src.tr] = g.tr;
			CopyFields(src.tr, g.tr, map);
			g.tr.lp = src.tr.lp; g.tr.lr = src.tr.lr; g.tr.ls = src.tr.ls;
			foreach (Component c in src.comps)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)n).enabledFlag = b.enabledFlag;
				Attach(g, n);
				map[c] = n;
			}
			foreach (Transform ch in src.tr.children)
			{
				GameObject cg = CopyTree(ch.go, map);
				cg.tr.parentT = g.tr; g.tr.children.Add(cg.tr);
			}
			return g;
		}

		static readonly HashSet<Type> core = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

		static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && !core.Contains(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(dst, Remap(f.GetValue(src), map));
		}

		// Lists, arrays and dictionaries are copied (Unity copies serialized collections); references into the copied hierarchy are remapped.
		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : v;
			if (v is Events.ICopy ev) return ev.Copy(o => Remap(o, map));
			if (v is Array a)
			{
				Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Remap(a.GetValue(i), map), i);
				return r;
			}
			// Any other value, an instance of a plain class included, is returned as is, so
			// original and clone share it, whereas Unity deep-copies fields of serializable
			// classes.
			if (v == null || !v.GetType().IsGenericType) return v;
			Type gt = v.GetType().GetGenericTypeDefinition();
			if (gt == typeof(List<>))
			{
				IList r = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v) r.Add(Remap(e, map));
				return r;
			}
			// Dictionary and HashSet get a new collection holding the same entries, none remapped
			// to the copy, while Unity does not serialize these types, so its clone keeps what the
			// field initializer made.
			if (gt == typeof(Dictionary<,>) || gt == typeof(HashSet<>)) return Activator.CreateInstance(v.GetType(), v);
			return v;
		}

		// ---- messages: found by name on the class and its bases, at any access level ----
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal static MethodInfo Magic(Type type, string name)
		{
			if (!cache.TryGetValue(type, out Dictionary<string, MethodInfo> d)) cache[type] = d = new Dictionary<string, MethodInfo>();
			if (d.TryGetValue(name, out MethodInfo m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethod) { m = mi; if (mi.GetParameters().Length == 0) break; }
			return d[name] = m;
		}

		internal static void Send(Component c, string name, object arg = null)
		{
			if (c is MonoBehaviour) Call((MonoBehaviour)c, Magic(c.GetType(), name), arg);
		}

		static void Call(MonoBehaviour c, MethodInfo m, object arg)
		{
			if (m == null) return;
			try
			{
				object r = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (r is IEnumerator e) c.StartCoroutine(e);
			}
			catch (TargetInvocationException ex) { Fail(ex.InnerException); }
		}

		static void Fail(Exception e)
		{
			Errors.Add(e);
			Debug.LogException(e);
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines) if (co.owner == (object)owner) co.done = true;
		}

		// Runs the coroutine until its next yield, entering nested IEnumerators at once.
		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { co.done = true; Fail(e); return; }
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count > 0) continue;
					co.done = true;
					// Who waits on this coroutine goes on at once, as in Unity.
					foreach (Coroutine p in coroutines.ToArray()) if (p.wait == co && !p.done) { p.wait = null; Step(p); }
					return;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.wait = y;
				// yield null and the others resume from the next frame on; WaitForEndOfFrame at the end of this frame.
				co.frame = y is WaitForEndOfFrame && inFrame && !endPhase ? frameCount : frameCount + 1;
				if (y is WaitForSeconds w) co.until = time + w.seconds;
				return;
			}
		}

		static bool Ready(Coroutine co)
		{
			if (frameCount < co.frame || (co.wait is WaitForEndOfFrame) != endPhase) return false;
			if (co.wait is WaitForSeconds) return time + 1e-5 >= co.until;
			if (co.wait is WaitUntil wu) return !wu.keepWaiting;
			if (co.wait is Coroutine child) return child.done;
			return true;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				bool ready;
				try { ready = Ready(co); }
				catch (Exception e) { co.done = true; Fail(e); continue; }
				if (ready) Step(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---- 2D triggers: overlapping enabled colliders of active objects, one a trigger (two colliders of one object make one body) ----
		static void Triggers()
		{
			List<Collider2D> cols = Physics2D.Active();
			Dictionary<long, Collider2D[]> now = new Dictionary<long, Collider2D[]>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider2D a = cols[i], b = cols[j];
					if ((!a.isTrigger && !b.isTrigger) || a.go == b.go || Physics2D.ignored.Contains(Key(a, b)) || !a.Overlaps(b)) continue;
					now[Key(a, b)] = new[] { a, b };
				}
			Dictionary<long, Collider2D[]> old = pairs;
			pairs = now;
			foreach (KeyValuePair<long, Collider2D[]> p in old) if (!now.ContainsKey(p.Key)) Message("OnTriggerExit2D", p.Value[0], p.Value[1]);
			foreach (KeyValuePair<long, Collider2D[]> p in new List<KeyValuePair<long, Collider2D[]>>(now)) if (!old.ContainsKey(p.Key) && now.ContainsKey(p.Key)) Message("OnTriggerEnter2D", p.Value[0], p.Value[1]);
			foreach (KeyValuePair<long, Collider2D[]> p in new List<KeyValuePair<long, Collider2D[]>>(now)) if (old.ContainsKey(p.Key) && now.ContainsKey(p.Key)) Message("OnTriggerStay2D", p.Value[0], p.Value[1]);
		}

		// A collider disabled during play gets its trigger exits at once, inside the disabling call (Physics2D.callbacksOnDisable), as Unity does.
		static void ExitNow(Collider2D col)
		{
			foreach (KeyValuePair<long, Collider2D[]> p in new List<KeyValuePair<long, Collider2D[]>>(pairs))
				if ((p.Value[0] == col || p.Value[1] == col) && pairs.Remove(p.Key)) Message("OnTriggerExit2D", p.Value[0], p.Value[1]);
		}

		internal static long Key(Collider2D a, Collider2D b) => a.id < b.id ? ((long)a.id << 32) | (uint)b.id : ((long)b.id << 32) | (uint)a.id;

		// Sent to every behaviour of both objects (disabled behaviours too, as Unity does).
		static void Message(string msg, Collider2D a, Collider2D b)
		{
			if (!a.go.destroyed && a.go.activeInHierarchy) foreach (Component c in a.go.comps.ToArray()) if (!c.destroyed) Send(c, msg, b);
			if (!b.go.destroyed && b.go.activeInHierarchy) foreach (Component c in b.go.comps.ToArray()) if (!c.destroyed) Send(c, msg, a);
		}

		// ---- canvases: every root Canvas follows its camera, its local units being screen pixels ----
		internal static void UpdateCanvases()
		{
			foreach (Component c in components)
			{
				if (!(c is Canvas cv) || c.destroyed || !c.go.activeInHierarchy || cv.Cam == null) continue;
				Camera cam = cv.Cam;
				float k = 2 * cam.orthographicSize / Screen.height;
				Vector3 cp = cam.transform.position;
				Transform p = c.transform.parentT;
				while (p != null && p.go.GetComponent<Canvas>() == null) p = p.parentT;
				if (p != null) continue;
				Transform t = c.transform;
				t.position = new Vector3(cp.x, cp.y, t.position.z);
				t.localScale = new Vector3(k, k, k);
				if (t is RectTransform rt) rt.sizeDelta = new Vector2(Screen.width, Screen.height);
			}
		}
	}
}
