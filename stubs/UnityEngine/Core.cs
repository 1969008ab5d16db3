// Stand-in for the Unity engine (objects, components, transforms): not the real UnityEngine, a plain replacement so the game's scripts run.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal readonly int id = ++nextId;
		internal bool destroyed, destroyPending;
		string objName = "";

		public virtual string name { get => objName; set => objName = value; }

		// A destroyed object equals null, as in Unity.
		static bool Dead(Object o) => (object)o == null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => id;
		public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj) => Host.Destroy(obj);

		public static Object Instantiate(Object original, Transform parent) => Host.Instantiate(original, parent, false, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Host.Instantiate(original, null, true, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Host.Instantiate(original, parent, true, position, rotation);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

		// Components (or GameObjects) of the scene's active objects, in creation order.
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> r = new List<T>();
			if (typeof(T) == typeof(GameObject)) { foreach (GameObject g in Host.objects) if (g.activeInHierarchy) r.Add(g as T); }
			else foreach (Component c in Host.components) if (c is T t && !c.destroyed && c.go.activeInHierarchy) r.Add(t);
			return r.ToArray();
		}
		public static T FindObjectOfType<T>() where T : Object { T[] a = FindObjectsOfType<T>(); return a.Length > 0 ? a[0] : null; }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal Transform tr;
		internal bool active = true, isAsset;
		string tagName = "Untagged";

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
			tr = rect ? new RectTransform() : new Transform();
			tr.go = this;
			comps.Add(tr);
			Host.objects.Add(this);
			foreach (Type t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}

		public Transform transform => tr;
		public GameObject gameObject => this;
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
		/// defined in the project's tag list.
		/// </summary>
		public string tag { get => tagName; set => tagName = value; }
		public bool activeSelf => active;
		public bool activeInHierarchy => !isAsset && !destroyed && ActiveChain;
		internal bool ActiveChain => active && (tr.parentT == null || tr.parentT.go.ActiveChain);
		public void SetActive(bool value) => Host.SetActive(this, value);

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform)) { if (!(tr is RectTransform)) tr.ReplaceWith(new RectTransform()); return tr; }
			Component c = (Component)Activator.CreateInstance(type, true);
			Host.Attach(this, c);
			Host.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { foreach (Component c in comps) if (c is T t && !c.destroyed) return t; return default; }
		public T[] GetComponents<T>() { List<T> r = new List<T>(); foreach (Component c in comps) if (c is T t && !c.destroyed) r.Add(t); return r.ToArray(); }
		// Depth first, self first; only objects active in the hierarchy unless includeInactive.
		public T GetComponentInChildren<T>() { T[] a = Children<T>(false, true); return a.Length > 0 ? a[0] : default; }
		public T[] GetComponentsInChildren<T>(bool includeInactive) => Children<T>(includeInactive, false);
		T[] Children<T>(bool inactive, bool first)
		{
			List<T> r = new List<T>();
			Walk(this, inactive, r, first);
			return r.ToArray();
		}
		static void Walk<T>(GameObject g, bool inactive, List<T> r, bool first)
		{
			if (!inactive && !g.ActiveChain) return;
			foreach (Component c in g.comps) if (c is T t && !c.destroyed) { r.Add(t); if (first) return; }
			foreach (Transform ch in g.tr.children) { Walk(ch.go, inactive, r, first); if (first && r.Count > 0) return; }
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = tr; t != null; t = t.parentT)
				if (t.go.ActiveChain) { T c = t.go.GetComponent<T>(); if (c != null) return c; }
			return default;
		}

		/// <summary>
		/// The argument is compared only with each object's own name, not walked as a hierarchy
		/// path with '/' separators as Unity's GameObject.Find does.
		/// </summary>
		public static GameObject Find(string name) { foreach (GameObject g in Host.objects) if (g.name == name && g.activeInHierarchy) return g; return null; }
		/// <summary>
		/// A tag that is not defined gives null here, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag) { foreach (GameObject g in Host.objects) if (g.tagName == tag && g.activeInHierarchy) return g; return null; }
		public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, enabledCalled, started;

		public GameObject gameObject => go;
		public Transform transform => go.tr;
		public string tag { get => go.tag; set => go.tag = value; }
		public override string name { get => go.name; set => go.name = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		public bool enabled { get => enabledFlag; set { if (enabledFlag == value) return; enabledFlag = value; Host.EnabledChanged(this); } }
		public bool isActiveAndEnabled => enabledFlag && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		public bool useGUILayout;
		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
		public void StopAllCoroutines() => Host.StopCoroutines(this);
		public void Invoke(string methodName, float time) => Host.invokes.Add(new Host.Invocation { owner = this, method = methodName, at = Host.time + time, frame = Time.frameCount });
		public void CancelInvoke(string methodName) => Host.invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName);
	}

	// Rotation is kept but does not move the children: world position = parent position + parent lossy scale * local position.
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;

		public Transform parent { get => parentT; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays) => Host.SetParent(this, p, worldPositionStays);

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Vector3 position
		{
			get => parentT == null ? lp : parentT.position + Vector3.Scale(parentT.lossyScale, lp);
			set { if (parentT == null) lp = value; else { Vector3 s = parentT.lossyScale, d = value - parentT.position; lp = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z)); } }
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
		public Quaternion rotation
		{
			get => parentT == null ? lr : parentT.rotation * lr;
			set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		/// <summary>
		/// Read-only in this stub, while Unity's localEulerAngles can also be set.
		/// </summary>
		public Vector3 localEulerAngles => lr.eulerAngles;

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.children) if (c.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
		List<Transform> Siblings => parentT != null ? parentT.children : null;
		public int GetSiblingIndex()
		{
			if (parentT != null) return parentT.children.IndexOf(this);
			int i = 0;
			foreach (GameObject g in Host.objects) { if (g == go) return i; if (g.tr.parentT == null) i++; }
			return 0;
		}
		/// <summary>
		/// A root transform keeps its place here, because it has no sibling list, while Unity
		/// reorders root objects in the scene too.
		/// </summary>
		public void SetSiblingIndex(int index)
		{
			List<Transform> s = Siblings;
			if (s == null) return;
			s.Remove(this);
			s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
		}
		public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

		// AddComponent<RectTransform>() turns the object's Transform into a RectTransform, as Unity does.
		internal void ReplaceWith(Transform t)
		{
			t.go = go; t.lp = lp; t.lr = lr; t.ls = ls; t.parentT = parentT; t.children = children;
			foreach (Transform c in children) c.parentT = t;
			if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = t;
			go.comps[0] = t; go.tr = t;
			destroyed = true;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 anchoredPosition { get => new Vector2(lp.x, lp.y); set => lp = new Vector3(value.x, value.y, lp.z); }
		/// <summary>
		/// Only the height is filled, from sizeDelta; width, x and y stay zero, unlike Unity, whose
		/// rect is computed from anchors, pivot and size.
		/// </summary>
		public Rect rect => new Rect { height = sizeDelta.y };
	}

	public static class Time
	{
		public static float deltaTime => Host.deltaTime;
		public static float time => (float)Host.time;
		public static int frameCount => Host.frameCount;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Out.WriteLine(message == null ? "Null" : message.ToString());
		/// <summary>
		/// Printed exactly like Log, to standard output with no error level, unlike Unity, which
		/// logs it as an error.
		/// </summary>
		public static void LogError(object message) => Log(message);
		public static void LogException(Exception e) => Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitUntil
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public bool keepWaiting => !predicate();
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object wait;
		internal int frame;
		internal double until;
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class HelpURLAttribute : Attribute { public HelpURLAttribute(string url) { } }
}

namespace UnityEngine.PlayerLoop
{
	// Only imported by a script; Unity's player-loop phases live here.
	internal struct Update { }
}
