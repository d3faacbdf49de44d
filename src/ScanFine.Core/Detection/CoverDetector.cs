using System.Diagnostics;
using System.Windows;
using System.Windows.Media.Imaging;
using ScanFine.Core.Imaging;

namespace ScanFine.Core.Detection;

/// <summary>
/// Finds the scanned cover in an image and returns the rotated rectangle that surrounds it.
/// </summary>
public static class CoverDetector
{
	/// <summary>Runs the whole detection pipeline against one frame.</summary>
	public static DetectionResult Detect(BitmapSource source)
	{
		Stopwatch stopwatch = Stopwatch.StartNew();
		// Working at a fixed long edge of 1000 keeps the cost and the opening kernel the same
		// whatever the scan resolution.
		PixelBuffer working = PixelBuffer.FromBitmap(source, DetectionParameters.WorkingLongEdge);
		BackgroundEstimate background = BackgroundEstimate.FromCorners(working);

		// The mask is opened before the largest region is kept, so stray specks and thin
		// bridges do not join the cover.
		BinaryMask filled = BuildMask(working, background).Opened(DetectionParameters.OpeningPasses);
		BinaryMask? foreground = ConnectedComponent.Largest(filled);
		if (foreground == null)
		{
			return DetectionResult.Failed(
				DetectionFailure.NoForeground, background, 0, stopwatch.Elapsed);
		}

		// The ratio is measured after opening and keeping the largest region, not on the raw mask.
		double ratio = foreground.ForegroundRatio;
		DetectionFailure gate = Validate(ratio, background);
		if (gate != DetectionFailure.None)
		{
			return DetectionResult.Failed(gate, background, ratio, stopwatch.Elapsed);
		}

		List<Point> hull = ConvexHull.Build(ConnectedComponent.BoundaryPoints(foreground));
		RotatedRect? raw = MinimumAreaRect.Build(hull);
		if (raw == null)
		{
			return DetectionResult.Failed(
				DetectionFailure.OutlineTooSparse, background, ratio, stopwatch.Elapsed);
		}

		// A very thin rectangle, under a 0.25 aspect ratio, is taken as a failure instead of a
		// cover.
		if (IsDegenerate(raw.Value))
		{
			return DetectionResult.Failed(
				DetectionFailure.DegenerateRectangle, background, ratio, stopwatch.Elapsed);
		}

		// The outline was found on a reduced copy. The angle survives that unchanged; the
		// position has to come back to the source's coordinates.
		double toSource = Math.Max(source.PixelWidth, source.PixelHeight) / (double)working.LongEdge;
		return DetectionResult.Success(
			raw.Value.Scaled(toSource), background, ratio, stopwatch.Elapsed);
	}

	/// <summary>
	/// Marks each pixel whose colour lies farther from the estimated background than its threshold.
	/// </summary>
	private static BinaryMask BuildMask(PixelBuffer image, BackgroundEstimate background)
	{
		BinaryMask mask = new(image.Width, image.Height);
		Parallel.For(0, image.Height, y =>
		{
			for (int x = 0; x < image.Width; x++)
			{
				image.GetBgr(x, y, out byte blue, out byte green, out byte red);
				// Only distances strictly above the threshold count; pixels exactly at it stay
				// background.
				if (background.DistanceFrom(blue, green, red) > background.ForegroundThreshold)
				{
					mask[x, y] = BinaryMask.Foreground;
				}
			}
		});
		return mask;
	}

	/// <summary>Rejects foreground regions too small to be a cover and those filling the frame.</summary>
	private static DetectionFailure Validate(double ratio, BackgroundEstimate background)
	{
		// When the corners do not read as platen, part of the background may be cover, so a larger
		// share is required.
		double floor = background.LooksLikePlaten
			? DetectionParameters.MinForegroundRatio
			: DetectionParameters.MinForegroundRatioOffPlaten;

		if (ratio < floor)
		{
			// A small region with mixed corners is reported as a platen problem rather than a
			// small cover.
			return background.LooksLikePlaten
				? DetectionFailure.ForegroundTooSmall
				: DetectionFailure.NoPlatenInCorners;
		}

		if (ratio > DetectionParameters.MaxForegroundRatio)
		{
			return DetectionFailure.ForegroundFillsImage;
		}

		return DetectionFailure.None;
	}

	private static bool IsDegenerate(RotatedRect rect)
	{
		double shorter = Math.Min(rect.Width, rect.Height);
		double longer = Math.Max(rect.Width, rect.Height);
		// The check on longer also stops a division by zero.
		return longer <= 0 || shorter / longer < DetectionParameters.MinAspectRatio;
	}
}
