using System.Windows;

namespace ScanFine.Core.Detection;

/// <summary>
/// Monotone-chain convex hull construction.
/// </summary>
public static class ConvexHull
{
	/// <summary>
	/// Convex hull of points by the monotone chain, with collinear points dropped.
	/// Fewer than four points are returned unchanged.
	/// </summary>
	public static List<Point> Build(List<Point> points)
	{
		// With fewer than four points no rectangle is fitted later, so the points pass through
		// unsorted.
		if (points.Count < DetectionParameters.MinHullPoints)
		{
			return [.. points];
		}

		Point[] sorted = [.. points];
		// Sorting by X and then Y is the order the monotone chain needs; points with equal X are
		// ordered by Y.
		Array.Sort(sorted, (a, b) => a.X == b.X ? a.Y.CompareTo(b.Y) : a.X.CompareTo(b.X));

		List<Point> lower = BuildChain(sorted, forward: true);
		List<Point> upper = BuildChain(sorted, forward: false);

		// Each chain's last point is the other chain's first, so dropping both ends avoids
		// duplicate vertices.
		lower.RemoveAt(lower.Count - 1);
		upper.RemoveAt(upper.Count - 1);
		lower.AddRange(upper);
		return lower;
	}

	private static List<Point> BuildChain(Point[] sorted, bool forward)
	{
		List<Point> chain = [];
		for (int step = 0; step < sorted.Length; step++)
		{
			Point p = forward ? sorted[step] : sorted[sorted.Length - 1 - step];
			// A cross product of zero or less also drops collinear points, which leaves only the
			// corners.
			while (chain.Count >= 2 && Cross(chain[chain.Count - 2], chain[chain.Count - 1], p) <= 0)
			{
				chain.RemoveAt(chain.Count - 1);
			}
			chain.Add(p);
		}
		return chain;
	}

	private static double Cross(Point origin, Point a, Point b)
	{
		// Positive when origin, a, b turn counter-clockwise; zero when they are collinear.
		return (a.X - origin.X) * (b.Y - origin.Y) - (a.Y - origin.Y) * (b.X - origin.X);
	}
}
