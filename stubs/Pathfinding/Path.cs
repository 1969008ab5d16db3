// Stand-in for the A* Pathfinding Project (nodes, nearest-node queries, paths): not the real asset, a small replacement.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	// One cell of AstarPath's grid; Area numbers its connected group of walkable cells (0 when blocked).
	public class GraphNode
	{
		public Vector3 position;
		public bool Walkable { get; set; }
		public uint Area { get; internal set; }
		internal int x, y, index;
	}

	// Which nodes a nearest-node query accepts: Default = walkable nodes.
	public class NNConstraint
	{
		public static NNConstraint Default { get { return new NNConstraint(); } }
	}

	public struct NNInfo
	{
		public GraphNode node;
		public Vector3 position;
	}

	public static class PathUtilities
	{
		// True when a path joins the two nodes: both walkable and in the same connected area.
		public static bool IsPathPossible(GraphNode node1, GraphNode node2)
		{
			return node1 != null && node2 != null && node1.Walkable && node2.Walkable && node1.Area == node2.Area;
		}
	}

	public delegate void OnPathDelegate(Path p);

	// A path from Seeker.StartPath: the start point, the centres of the cells between, the end point.
	// Paths are computed at once, so a path is done when its caller gets it.
	public class Path
	{
		public bool error;
		public List<Vector3> vectorPath = new List<Vector3>();

		/// <summary>
		/// Ends at once here; the real WaitForPath yields until the path has been computed.
		/// </summary>
		public IEnumerator WaitForPath() { yield break; }

		public float GetTotalLength()
		{
			float length = 0f;
			for (int i = 1; i < vectorPath.Count; i++) length += Vector3.Distance(vectorPath[i - 1], vectorPath[i]);
			return length;
		}
	}
}
