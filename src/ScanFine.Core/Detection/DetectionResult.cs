using System.Windows;

namespace ScanFine.Core.Detection;

/// <summary>
/// Outcome of running detection on one scan.
/// </summary>
public sealed class DetectionResult
{
	/// <summary>The boundary box in full resolution source pixel coordinates, if detection succeeded.</summary>
	public RotatedRect? Rect { get; }

	/// <summary>Why detection stopped, or <see cref="DetectionFailure.None"/> on success.</summary>
	public DetectionFailure Failure { get; }

	/// <summary>Background colour sampled from the four corners.</summary>
	public BackgroundEstimate Background { get; }

	/// <summary>Share of the working frame the foreground mask covered, for diagnostics.</summary>
	public double ForegroundRatio { get; }

	/// <summary>Analysis time, for the stage timing view.</summary>
	public TimeSpan Elapsed { get; }

	/// <summary>True when a usable Rect was found.</summary>
	public bool Succeeded => Rect is not null && Failure == DetectionFailure.None;

	/// <summary>
	/// How far the outline is turned from square, in degrees. Zero when detection failed.
	/// </summary>
	public double TiltDegrees => Rect?.AngleDegrees ?? 0;

	private DetectionResult(
		RotatedRect? rect, DetectionFailure failure, BackgroundEstimate background,
		double foregroundRatio, TimeSpan elapsed)
	{
		// Rect is null on every failure, which is why Succeeded checks both values.
		Rect = rect;
		Failure = failure;
		Background = background;
		ForegroundRatio = foregroundRatio;
		Elapsed = elapsed;
	}

	/// <summary>Builds a result for a successful detection.</summary>
	public static DetectionResult Success(
		RotatedRect rect, BackgroundEstimate background, double foregroundRatio, TimeSpan elapsed)
	{
		// Success always pairs a rectangle with None, so Succeeded is true only for these results.
		return new DetectionResult(rect, DetectionFailure.None, background, foregroundRatio, elapsed);
	}

	/// <summary>Builds a result for a detection that failed.</summary>
	public static DetectionResult Failed(
		DetectionFailure failure, BackgroundEstimate background,
		double foregroundRatio, TimeSpan elapsed)
	{
		// Background and ratio are still kept on failure so the cause can be shown.
		return new DetectionResult(null, failure, background, foregroundRatio, elapsed);
	}
}
