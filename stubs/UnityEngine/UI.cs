// Stand-in for the Unity engine (uGUI, event system, events): not the real UnityEngine, a plain replacement so the game's scripts run. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	// A root canvas is kept centred on its camera (worldCamera, else Camera.main), its local units being screen pixels.
	public class Canvas : Behaviour
	{
		public Camera worldCamera;
		internal Camera Cam => worldCamera != null ? worldCamera : Camera.main;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1;
	}

	public static class RectTransformUtility
	{
		// Orthographic camera: the world point under the screen point, on the rectangle's plane.
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = cam != null ? cam.ScreenToWorldPoint(screenPoint) : (Vector3)screenPoint;
			worldPoint.z = rect.position.z;
			return true;
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// Instantiate gives a copied object its own event, with the same listeners (the scene's wiring); a listener that is a
	// method of an object inside the copy is pointed at the copy's, as Unity does with the persistent calls.
	internal interface ICopy { object Copy(Func<object, object> remap); }

	public class UnityEvent : ICopy
	{
		List<UnityAction> calls = new List<UnityAction>();
		object ICopy.Copy(Func<object, object> remap) { UnityEvent e = (UnityEvent)MemberwiseClone(); e.calls = calls.ConvertAll(a => a.Target is Object t ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), remap(t), a.Method) : a); return e; }
		public void AddListener(UnityAction call) => calls.Add(call);
		public void RemoveAllListeners() => calls.Clear();
		public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
	}

	public class UnityEvent<T0> : ICopy
	{
		List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		object ICopy.Copy(Func<object, object> remap) { UnityEvent<T0> e = (UnityEvent<T0>)MemberwiseClone(); e.calls = new List<UnityAction<T0>>(calls); return e; }
		public void AddListener(UnityAction<T0> call) => calls.Add(call);
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }
		void OnEnable() { if (current == null) current = this; }
		void OnDisable() { if (current == this) current = null; }

		// Is the pointer (a touch's fingerId, or -1 for the mouse, i.e. the first touch) over a UI element of an enabled raycaster?
		public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
		public bool IsPointerOverGameObject(int pointerId)
		{
			Vector2 p = Input.mousePosition;
			if (pointerId >= 0) { int i = Host.touches.FindIndex(t => t.fingerId == pointerId); if (i < 0) return false; p = Host.touches[i].position; }
			return RaycastAll(p).Count > 0;
		}

		List<RaycastResult> RaycastAll(Vector2 p)
		{
			PointerEventData data = new PointerEventData(this) { position = p };
			List<RaycastResult> results = new List<RaycastResult>();
			foreach (Component c in Host.components.ToArray())
				if (c is GraphicRaycaster r && !c.destroyed && r.isActiveAndEnabled) r.Raycast(data, results);
			return results;
		}

		// The input module: a touch that begins on a UI object sends the pointer-down of its EventTrigger, and one that
		// begins and ends on the same Button or Toggle clicks it; each goes to the nearest enabled handler up the hierarchy.
		UI.Selectable pressed;
		void Update()
		{
			if (current != this || Input.touchCount == 0) return;
			Touch t = Input.GetTouch(0);
			if (t.phase != TouchPhase.Began && t.phase != TouchPhase.Ended) return;
			List<RaycastResult> hits = RaycastAll(t.position);
			GameObject top = hits.Count > 0 ? hits[0].gameObject : null;
			UI.Selectable s = Handler<UI.Selectable>(top);
			if (t.phase == TouchPhase.Began)
			{
				pressed = s;
				EventTrigger et = Handler<EventTrigger>(top);
				if (et != null) foreach (EventTrigger.Entry e in et.triggers) if (e.eventID == EventTriggerType.PointerDown) e.callback.Invoke();
				return;
			}
			if (s != null && s == pressed)
			{
				if (s is UI.Button b) b.onClick.Invoke();
				else if (s is UI.Toggle g) g.isOn = !g.isOn;
			}
			pressed = null;
		}

		static T Handler<T>(GameObject g) where T : Behaviour
		{
			for (Transform p = g != null ? g.transform : null; p != null; p = p.parentT)
			{
				T h = p.GetComponent<T>();
				if (h != null && h.enabled) return h;
			}
			return null;
		}
	}

	// The events that the scene wires on a UI object (Unity's EventTrigger); the input module sends PointerDown.
	public enum EventTriggerType { PointerDown }

	public class EventTrigger : MonoBehaviour
	{
		public class TriggerEvent : Events.UnityEvent { }
		public class Entry : Events.ICopy
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
			object Events.ICopy.Copy(Func<object, object> remap) => new Entry { eventID = eventID, callback = (TriggerEvent)((Events.ICopy)callback).Copy(remap) };
		}
		public List<Entry> triggers = new List<Entry>();
	}

	public class PointerEventData
	{
		public Vector2 position { get; set; }
		public PointerEventData(EventSystem eventSystem) { }
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1;
		public void SetNativeSize() { }
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}

	public class Selectable : MonoBehaviour
	{
		public Graphic targetGraphic;
	}

	public class Button : Selectable
	{
		public Events.UnityEvent onClick { get; } = new Events.UnityEvent();
	}

	public class Toggle : Selectable
	{
		public Graphic graphic;
		public Events.UnityEvent<bool> onValueChanged { get; } = new Events.UnityEvent<bool>();
		bool on = true;
		// Setting a new value fires onValueChanged, as Unity does.
		public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
	}

	public class CanvasScaler : MonoBehaviour
	{
		public Vector2 referenceResolution = new Vector2(800, 600);
	}

	// Lists the active, enabled Images and Texts under this raycaster whose rectangle, seen through
	// the canvas's camera, holds the screen point: the top-most (last in hierarchy order) first.
	public class GraphicRaycaster : MonoBehaviour
	{
		public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Host.UpdateCanvases();
			Canvas canvas = GetComponentInParent<Canvas>();
			Camera cam = canvas != null ? canvas.Cam : Camera.main;
			if (cam == null || !gameObject.activeInHierarchy) return;
			List<Graphic> hits = new List<Graphic>();
			Collect(gameObject, eventData.position, cam, hits);
			for (int i = hits.Count - 1; i >= 0; i--)
				resultAppendList.Add(new RaycastResult { gameObject = hits[i].gameObject });
		}

		static void Collect(GameObject g, Vector2 p, Camera cam, List<Graphic> hits)
		{
			if (!g.activeInHierarchy) return;
			foreach (Graphic gr in g.GetComponents<Graphic>())
				if (gr.enabled && Under(gr.transform as RectTransform, p, cam)) { hits.Add(gr); break; }
			foreach (Transform c in g.transform.children.ToArray()) Collect(c.gameObject, p, cam, hits);
		}

		static bool Under(RectTransform rt, Vector2 p, Camera cam)
		{
			if (rt == null) return false;
			Vector3 s = rt.lossyScale, c = rt.position;
			Vector3 a = cam.WorldToScreenPoint(c - new Vector3(rt.sizeDelta.x * s.x, rt.sizeDelta.y * s.y) / 2);
			Vector3 b = cam.WorldToScreenPoint(c + new Vector3(rt.sizeDelta.x * s.x, rt.sizeDelta.y * s.y) / 2);
			return a.x != b.x && a.y != b.y && p.x >= Math.Min(a.x, b.x) && p.x <= Math.Max(a.x, b.x) && p.y >= Math.Min(a.y, b.y) && p.y <= Math.Max(a.y, b.y);
		}
	}
}
