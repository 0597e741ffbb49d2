using UnityEngine;

/// <summary>
/// A node position on the grid. It is a value type, so a copy can be changed on its own.
/// </summary>
public struct Point2D
{
	public int x;
	public int y;

	public Point2D(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	/// <summary>
	/// Squared length, as a vector from the origin.
	/// </summary>
	public int sqrMagnitude { get { return x * x + y * y; } }

	public float magnitude { get { return Mathf.Sqrt(sqrMagnitude); } }

	public static Point2D operator -(Point2D a, Point2D b)
	{
		return new Point2D(a.x - b.x, a.y - b.y);
	}

	public static bool operator ==(Point2D a, Point2D b)
	{
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(Point2D a, Point2D b)
	{
		return !(a == b);
	}

	public override bool Equals(object obj)
	{
		return obj is Point2D && this == (Point2D)obj;
	}

	public override int GetHashCode()
	{
		return x * 397 ^ y;
	}

	public override string ToString()
	{
		return "(" + x + ", " + y + ")";
	}

	/// <summary>
	/// A grid position held in a Vector2; each part is rounded to the nearest whole node.
	/// </summary>
	public static implicit operator Point2D(Vector2 v)
	{
		return new Point2D(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y));
	}

	public static explicit operator Vector2(Point2D p)
	{
		return new Vector2(p.x, p.y);
	}

	public static explicit operator Vector3(Point2D p)
	{
		return new Vector3(p.x, p.y, 0f);
	}
}
