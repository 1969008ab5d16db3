// Stand-in for the Unity engine (camera, screen, renderers): not the real UnityEngine, a plain replacement so the game's scripts run. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
	}

	// Orthographic; screen (0,0) is the bottom-left corner.
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public bool orthographic = true;

		// The enabled camera of an active object tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (Component c in Host.components) if (c is Camera cam && !c.destroyed && cam.enabledFlag && c.go.activeInHierarchy && c.go.tag == "MainCamera") return cam;
				return null;
			}
		}

		float Unit => 2 * orthographicSize / Screen.height;
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * Unit, c.y + (p.y - Screen.height / 2f) * Unit, p.z + c.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 c = transform.position;
			return new Vector3((w.x - c.x) / Unit + Screen.width / 2f, (w.y - c.y) / Unit + Screen.height / 2f, w.z - c.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 w) { Vector3 s = WorldToScreenPoint(w); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Ray ScreenPointToRay(Vector3 p) => new Ray();
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
		public bool enabled { get; set; } = true;
		public string sortingLayerName;
		public int sortingOrder;
		Material mat;
		bool own;
		// As in Unity, reading material gives this renderer its own copy of the material.
		public Material material
		{
			get { if (mat == null) mat = new Material(); else if (!own) mat = new Material(mat); own = true; return mat; }
			set { mat = value; own = false; }
		}
	}

	public class Sprite : Object { }

	public class Material : Object
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public Material() { }
		public Material(Material source) { name = source.name; foreach (var kv in source.floats) floats[kv.Key] = kv.Value; }
		public void SetFloat(string property, float value) => floats[property] = value;
		public float GetFloat(string property) => floats.TryGetValue(property, out float v) ? v : 0;
	}

	public class TextMesh : Component
	{
		public string text;
	}

	// Nothing is drawn: what is set on the main module is not kept.
	public class ParticleSystem : Component
	{
		public MainModule main => new MainModule();

		public struct MainModule
		{
			public float startSize;
		}
	}
}
