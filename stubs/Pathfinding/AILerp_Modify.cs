// Stand-in for the A* Pathfinding Project's movers (the project's AILerp_Modify, AIPath): not the real asset, a small path follower.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	// Moves its transform along its path at speed units per second, straight from point to point, in the XY plane
	// (z is kept). With canSearch it searches a path to destination again every repathRate seconds and whenever
	// destination changes. Paths come through the Seeker on the same object: any path that Seeker completes is followed.
	public abstract class AIMover : MonoBehaviour, IAstarAI
	{
		public float speed = 3f;
		public bool canMove = true;
		public bool canSearch = true;
		public float repathRate = 0.5f;

		public Vector3 destination { get; set; } = Infinity;
		public bool isStopped { get; set; }
		public bool reachedEndOfPath { get; private set; }
		public bool hasPath { get { return points != null; } }
		// Called right before each search (AIDestinationSetter sets destination from its target there).
		public System.Action onSearchPath { get; set; }

		bool IAstarAI.canSearch { set { canSearch = value; } }

		Seeker seeker;
		List<Vector3> points; // the path followed; null = none
		int next;             // index of the point walked to
		float lastRepath = float.NegativeInfinity;
		Vector3 searched = Infinity;
		static readonly Vector3 Infinity = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);

		// Distance left along the path, from where the mover is (infinity when it has no path).
		public float remainingDistance {
			get {
				if (points == null) return float.PositiveInfinity;
				int k = Mathf.Min(next, points.Count - 1);
				float d = Vector2.Distance(transform.position, points[k]);
				for (int i = k + 1; i < points.Count; i++) d += Vector2.Distance(points[i - 1], points[i]);
				return d;
			}
		}

		protected virtual void Awake()
		{
			seeker = GetComponent<Seeker>();
			if (seeker == null) seeker = gameObject.AddComponent<Seeker>();
		}

		protected virtual void OnEnable()
		{
			seeker.pathCallback += OnPathComplete;
			lastRepath = float.NegativeInfinity;
		}

		protected virtual void OnDisable()
		{
			seeker.pathCallback -= OnPathComplete;
			points = null;
			reachedEndOfPath = false;
		}

		protected virtual void Update()
		{
			if (canSearch && !float.IsPositiveInfinity(destination.x) && (Time.time - lastRepath >= repathRate || destination != searched)) SearchPath();
			if (canMove && !isStopped && points != null) Move(speed * Time.deltaTime);
		}

		// Asks the Seeker for a path from here to destination (after onSearchPath has had its say).
		public void SearchPath()
		{
			if (onSearchPath != null) onSearchPath();
			lastRepath = Time.time;
			searched = destination;
			if (!float.IsPositiveInfinity(destination.x)) seeker.StartPath(transform.position, destination);
		}

		// Puts the mover at position, drops its path and searches a new one from there.
		public void Teleport(Vector3 position)
		{
			transform.position = position;
			reachedEndOfPath = false;
			points = null;
			SearchPath();
		}

		void OnPathComplete(Path p)
		{
			if (p.error) return;
			points = new List<Vector3>(p.vectorPath);
			next = 0;
			reachedEndOfPath = false;
			if (remainingDistance < 0.0001f) { next = points.Count; reachedEndOfPath = true; }
		}

		void Move(float step)
		{
			Vector3 at = transform.position;
			Vector2 pos = at;
			while (step > 0f && next < points.Count) {
				Vector2 to = points[next];
				float d = Vector2.Distance(pos, to);
				if (d <= step) { pos = to; step -= d; next++; }
				else { pos += (to - pos) * (step / d); step = 0f; }
			}
			transform.position = new Vector3(pos.x, pos.y, at.z);
			if (next >= points.Count) reachedEndOfPath = true;
		}
	}

	// The project's modified copy of A*'s AILerp: a mover that follows its path at speed.
	public class AILerp_Modify : AIMover { }
}
