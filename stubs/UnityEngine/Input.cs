// Stand-in for the Unity engine (touch input fed by the host): not the real UnityEngine, a plain replacement so the game's scripts run.
namespace UnityEngine
{
	/// <summary>
	/// Unity also has Stationary and Canceled phases.
	/// </summary>
	public enum TouchPhase { Began, Moved, Ended }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	// Reads the touches the host set for the frame (Host.touches) and the device's acceleration (Host.acceleration).
	public static class Input
	{
		internal static Vector3 lastMouse;
		public static int touchCount => Host.touches.Count;
		public static Touch GetTouch(int index) => Host.touches[index];
		public static Vector3 acceleration => Host.acceleration;
		// Unity's mouse from touch: the first touch's position, kept after it ends.
		public static Vector3 mousePosition { get { if (Host.touches.Count > 0) lastMouse = Host.touches[0].position; return lastMouse; } }
	}
}
