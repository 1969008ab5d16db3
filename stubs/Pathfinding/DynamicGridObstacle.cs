// Stand-in for the A* Pathfinding Project (DynamicGridObstacle): not the real asset. Held by the scene on obstacles that
// move or switch off (a passage's block): when its collider moves, turns off or on, the grid under it is updated.
using UnityEngine;

namespace Pathfinding
{
	public class DynamicGridObstacle : MonoBehaviour
	{
		Collider2D coll;
		Bounds last;
		bool wasOn;

		void Start()
		{
			coll = GetComponent<Collider2D>();
			last = coll.bounds;
			wasOn = coll.enabled;
		}

		void Update()
		{
			bool on = coll.enabled;
			if (on == wasOn && last.center == coll.bounds.center) return;
			AstarPath.active.UpdateGraphs(last);
			last = coll.bounds;
			wasOn = on;
			AstarPath.active.UpdateGraphs(last);
		}

		void OnDisable()
		{
			if (coll != null && AstarPath.active != null) AstarPath.active.UpdateGraphs(coll.bounds);
		}
	}
}
