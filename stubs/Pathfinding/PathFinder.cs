// Stand-in for the A* path-finding library (namespace Pathfinding): a grid World with blocked cells, and A* over horizontal and vertical steps.
using System.Collections.Generic;

namespace Pathfinding
{
	public struct Point3D
	{
		public int X, Y, Z;
		public Point3D(int x, int y, int z) { X = x; Y = y; Z = z; }
		public override string ToString() { return "(" + X + ", " + Y + ", " + Z + ")"; }
	}

	/// <summary>A grid of Right x Top cells, all free until marked.</summary>
	public class World
	{
		readonly bool[,] blocked;
		public int Right { get { return blocked.GetLength(0); } }
		public int Top { get { return blocked.GetLength(1); } }

		public World(int width, int height) { blocked = new bool[width, height]; }

		public void MarkPosition(Point3D position, bool isBlocked) { blocked[position.X, position.Y] = isBlocked; }
		public bool Contains(Point3D p) { return p.X >= 0 && p.Y >= 0 && p.X < Right && p.Y < Top; }
		public bool PositionIsFree(Point3D p) { return Contains(p) && !blocked[p.X, p.Y]; }
	}

	/// <summary>One cell of a found path; next leads on towards the end (null at the end).</summary>
	public class SearchNode
	{
		public Point3D position;
		public int cost;
		public SearchNode next;

		public SearchNode(Point3D position, int cost, SearchNode next) { this.position = position; this.cost = cost; this.next = next; }
	}

	public static class PathFinder
	{
		static readonly int[] dx = { 1, -1, 0, 0 }, dy = { 0, 0, 1, -1 };

		/// <summary>
		/// The shortest path in unit steps through free cells, as a chain from the start cell (included) to
		/// the end cell; null when the end is outside, blocked or cannot be reached. The start may be blocked.
		/// </summary>
		public static SearchNode FindPath(World world, Point3D start, Point3D end)
		{
			if (!world.Contains(start) || !world.PositionIsFree(end))
				return null;
			int w = world.Right, n = w * world.Top, s = start.X + start.Y * w, e = end.X + end.Y * w;
			var cost = new int[n];
			var from = new int[n];
			for (int i = 0; i < n; i++) cost[i] = int.MaxValue;
			var open = new PriorityQueue<int, int>();
			cost[s] = 0;
			from[s] = -1;
			open.Enqueue(s, 0);
			while (open.TryDequeue(out int c, out _) && c != e)
			{
				for (int d = 0; d < 4; d++)
				{
					var p = new Point3D(c % w + dx[d], c / w + dy[d], 0);
					int k = p.X + p.Y * w;
					if (!world.PositionIsFree(p) || cost[c] + 1 >= cost[k])
						continue;
					cost[k] = cost[c] + 1;
					from[k] = c;
					open.Enqueue(k, cost[k] + System.Math.Abs(p.X - end.X) + System.Math.Abs(p.Y - end.Y));
				}
			}
			if (cost[e] == int.MaxValue)
				return null;
			SearchNode node = null;
			for (int c = e; c != -1; c = from[c])
				node = new SearchNode(new Point3D(c % w, c / w, 0), cost[c], node);
			return node;
		}
	}
}
