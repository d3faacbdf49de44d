using System.Windows;

namespace ScanFine.Core.Detection;

/// <summary>
/// An oriented rectangle, as produced by the minimum-area search of the scan pipeline.
/// </summary>
/// <param name="Center">Rect's midpoint.</param>
/// <param name="Width">Extent along AngleDegrees.</param>
/// <param name="Height">Extent across AngleDegrees.</param>
/// <param name="AngleDegrees">Rotation, in degrees, about Center.</param>
public readonly record struct RotatedRect(Point Center, double Width, double Height, double AngleDegrees)
{
	/// <summary>Area of the rectangle, in pixels.</summary>
	public double Area => Width * Height;

	/// <summary>This rectangle scaled about the origin; the angle is unchanged.</summary>
	public RotatedRect Scaled(double factor)
	{
		// Scaling about the origin is right only because the working copy and the source share the
		// top-left origin.
		return new RotatedRect(
			new Point(Center.X * factor, Center.Y * factor),
			Width * factor,
			Height * factor,
			AngleDegrees);
	}
}
