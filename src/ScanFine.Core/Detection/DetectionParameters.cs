using System.Windows;

namespace ScanFine.Core.Detection;

/// <summary>
/// Validation thresholds and tuning constants for the cover-detection pipeline.
/// </summary>
public static class DetectionParameters
{
	/// <summary>
	/// Long-edge length the frame is shrunk to before detection. The outline is found
	/// in this space and scaled back afterwards.
	/// </summary>
	public const int WorkingLongEdge = 1000;

	/// <summary>Side length of each corner sample, in pixels.</summary>
	public const int CornerSampleSize = 24;

	/// <summary>
	/// Base distance from the estimated background beyond which a pixel counts as foreground.
	/// </summary>
	public const int BaseForegroundThreshold = 24;

	/// <summary>
	/// Multiplier applied to how far the corners disagree when widening the background tolerance.
	/// </summary>
	public const double BackgroundSpreadFactor = 4;

	/// <summary>Ceiling on the tolerance, so a corner crossed by the cover cannot claim it.</summary>
	public const int MaxForegroundThreshold = 96;

	/// <summary>
	/// Opening passes applied to the foreground mask before the largest region is kept.
	/// </summary>
	public const int OpeningPasses = 2;

	/// <summary>Smallest acceptable foreground share of the frame when the corners look like the platen.</summary>
	public const double MinForegroundRatio = 0.1;

	/// <summary>Smallest acceptable foreground share of the frame when the corners do not look like the platen.</summary>
	public const double MinForegroundRatioOffPlaten = 0.45;

	/// <summary>
	/// Largest per-channel spread of the four corners that still reads as a bare platen.
	/// </summary>
	public const double MaxPlatenCornerSpread = 6;

	/// <summary>Largest share of the frame foreground may occupy before the scan is rejected.</summary>
	public const double MaxForegroundRatio = 0.93;

	/// <summary>Fewest hull vertices a rectangle is fitted to.</summary>
	public const int MinHullPoints = 4;

	/// <summary>
	/// Smallest ratio of the short to the long side accepted for the detected rectangle.
	/// </summary>
	public const double MinAspectRatio = 0.25;

	/// <summary>
	/// Share of a scanned row or column that must match the platen before the line counts as platen.
	/// </summary>
	public const double PlatenLineShare = 0.5;

	/// <summary>
	/// Most that may be trimmed from a single edge as platen, as a share of the shorter image side.
	/// </summary>
	public const double DefaultPlatenTrimLimit = 0.1;

	/// <summary>Smallest tilt corrected, in degrees.</summary>
	public const double MinCorrectableAngle = 0.05;

	/// <summary>
	/// Lowest brightness of a neutral pixel's brightest channel for it to count as paper
	/// in the margin check.
	/// </summary>
	public const int MarginMinBrightness = 205;

	/// <summary>
	/// Largest spread between a pixel's brightest and dimmest channel that still counts as
	/// neutral for the margin check.
	/// </summary>
	public const int MarginMaxChroma = 26;

	/// <summary>
	/// Share of a line that must be paper, or else neutral, for it to count as margin or shadow
	/// rather than artwork.
	/// </summary>
	public const double MarginBareShare = 0.1;

	/// <summary>
	/// Most of the shorter frame side the margin trim may cut as paper from any one edge.
	/// </summary>
	public const double MaxMarginFraction = 0.1;

	/// <summary>
	/// Most of the shorter frame side the margin trim may cut as shadow beyond the paper.
	/// </summary>
	public const double MaxShadowFraction = 0.015;

	/// <summary>
	/// Narrowest the trimmed frame may become; a narrower result keeps the whole frame.
	/// </summary>
	public const int MinTrimmedSide = 16;

	/// <summary>True when the tilt is too small to correct.</summary>
	public static bool IsStraight(double tiltDegrees)
	{
		// For example, a tilt of 0.04 degrees counts as straight and -0.05 does not.
		return Math.Abs(tiltDegrees) < MinCorrectableAngle;
	}
}
