// Stand-in for the A* Pathfinding Project (Seeker): not the real asset, a small replacement that asks AstarPath for paths.
using UnityEngine;

namespace Pathfinding
{
	public class Seeker : MonoBehaviour
	{
		// Called with every path this seeker completes, after the path's own callback (the movers on this object listen here).
		public OnPathDelegate pathCallback;

		// Computes the path at once (an error path when the scene has no AstarPath), then calls callback and pathCallback.
		public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback = null)
		{
			Path p = AstarPath.active != null ? AstarPath.active.Search(start, end) : new Path { error = true };
			if (callback != null) callback(p);
			if (pathCallback != null) pathCallback(p);
			return p;
		}

		// Nothing is pooled or held here: there is no path to let go of.
		public void ReleaseClaimedPath() { }
	}
}
