// Stand-in for the A* Pathfinding Project (IAstarAI, AIPath, AIDestinationSetter, GraphUpdateScene): not the real asset, a small replacement.
using UnityEngine;

namespace Pathfinding
{
	// What the scripts ask of a mover through AIDestinationSetter.ai or GetComponent<IAstarAI>().
	public interface IAstarAI
	{
		Vector3 destination { set; }
		float remainingDistance { get; }
		bool reachedEndOfPath { get; }
		bool hasPath { get; }
		bool isStopped { set; }
		bool canSearch { set; }
		System.Action onSearchPath { get; set; }
	}

	// A* Project's steering mover; here the same path follower as AILerp_Modify.
	public class AIPath : AIMover { }

	// Gives its mover the target's position as destination every frame and right before each search.
	public class AIDestinationSetter : MonoBehaviour
	{
		public Transform target;
		public IAstarAI ai;
		public AILerp_Modify aiLerp;

		void OnEnable()
		{
			ai = GetComponent<IAstarAI>();
			aiLerp = GetComponent<AILerp_Modify>();
			if (ai != null) ai.onSearchPath += Update;
		}

		void OnDisable()
		{
			if (ai != null) ai.onSearchPath -= Update;
		}

		void Update()
		{
			if (target != null && ai != null) ai.destination = target.position;
		}
	}

	// Marks the nodes under its collider with a tag in the real asset; tags do not restrict the movers here.
	public class GraphUpdateScene : MonoBehaviour
	{
		public int setTag;
	}
}
