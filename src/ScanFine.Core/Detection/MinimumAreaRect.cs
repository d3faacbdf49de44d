using System.Windows;

namespace ScanFine.Core.Detection;

/// <summary>
/// Rotating-calipers search for the smallest rectangle, possibly rotated, containing a convex polygon.
/// </summary>
public static class MinimumAreaRect
{
	/// <summary>
	/// Returns the least-area rotated bounding rectangle of a convex hull, using rotating calipers.
	/// </summary>
	public static RotatedRect? Build(List<Point> hull)
	{
		if (hull.Count < DetectionParameters.MinHullPoints)
		{
			return null;
		}

		RotatedRect? best = null;
		for (int i = 0; i < hull.Count; i++)
		{
			Point a = hull[i];
			Point b = hull[(i + 1) % hull.Count];
			Vector edge = new(b.X - a.X, b.Y - a.Y);
			// Duplicate hull points would give a zero edge with no defined direction.
			if (edge.Length <= 0)
			{
				continue;
			}

			double angle = Math.Atan2(edge.Y, edge.X);
			RotatedRect candidate = Enclose(hull, angle);
			// Ties keep the earlier edge's rectangle.
			if (best == null || candidate.Area < best.Value.Area)
			{
				best = candidate;
			}
		}

		// best stays null only when every edge had zero length.
		return best.HasValue ? Normalize(best.Value) : null;
	}

	/// <summary>
	/// Rectangle aligned with angle that encloses the hull, found by rotating every point by -angle.
	/// </summary>
	private static RotatedRect Enclose(List<Point> hull, double angle)
	{
		double cos = Math.Cos(-angle);
		double sin = Math.Sin(-angle);

		double minX = double.MaxValue, maxX = double.MinValue;
		double minY = double.MaxValue, maxY = double.MinValue;
		foreach (Point point in hull)
		{
			double u = point.X * cos - point.Y * sin;
			double v = point.X * sin + point.Y * cos;
			minX = Math.Min(minX, u);
			maxX = Math.Max(maxX, u);
			minY = Math.Min(minY, v);
			maxY = Math.Max(maxY, v);
		}

		double cu = (minX + maxX) / 2;
		double cv = (minY + maxY) / 2;

		// Rotate the centre back into source space before returning.
		double cosBack = Math.Cos(angle);
		double sinBack = Math.Sin(angle);
		Point center = new(cu * cosBack - cv * sinBack, cu * sinBack + cv * cosBack);

		return new RotatedRect(center, maxX - minX, maxY - minY, Angles.ToDegrees(angle));
	}

	/// <summary>Folds the angle into [-45, 45], swapping Width and Height where needed.</summary>
	private static RotatedRect Normalize(RotatedRect rect)
	{
		// The C# remainder keeps the sign, so -190 becomes -10 and 190 becomes 10.
		double angle = rect.AngleDegrees % Angles.DegreesPerHalfTurn;
		if (angle <= -Angles.DegreesPerQuarterTurn)
		{
			angle += Angles.DegreesPerHalfTurn;
		}
		else if (angle > Angles.DegreesPerQuarterTurn)
		{
			angle -= Angles.DegreesPerHalfTurn;
		}

		double width = rect.Width;
		double height = rect.Height;

		// Past forty-five degrees, measure from the other side instead.
		if (angle > Angles.MaxTiltDegrees)
		{
			angle -= Angles.DegreesPerQuarterTurn;
			(width, height) = (height, width);
		}
		else if (angle < -Angles.MaxTiltDegrees)
		{
			angle += Angles.DegreesPerQuarterTurn;
			(width, height) = (height, width);
		}

		return new RotatedRect(rect.Center, width, height, angle);
	}
}
