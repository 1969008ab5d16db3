// Stand-in for the A* Pathfinding Project (Seeker): not the real asset, a small replacement that asks AstarPath for paths.
using UnityEngine;

namespace Pathfinding
{
	public class Seeker : MonoBehaviour
	{
		// Called with every path this seeker completes, after the path's own callback (the movers on this object listen here).
		public OnPathDelegate pathCallback;

		Path path; // the last path, held until released

		// Computes the path at once (an error path when the scene has no AstarPath), then calls callback and pathCallback.
		public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback = null)
		{
			path = AstarPath.active != null ? AstarPath.active.Search(start, end) : new Path { error = true };
			Path p = path;
			if (callback != null) callback(p);
			if (pathCallback != null) pathCallback(p);
			return p;
		}

		// Lets go of the last path (nothing is pooled here).
		public void ReleaseClaimedPath() { path = null; }
	}
}
