using System.Windows;
using ScanFine.Core.Imaging;

namespace ScanFine.Core.Detection;

/// <summary>
/// Cuts away lines along each edge that still show the platen.
/// </summary>
public static class PlatenTrimmer
{
	/// <summary>
	/// Returns the part of the image left after platen lines are cut from each edge, each cut
	/// limited to limitFraction of the shorter side.
	/// </summary>
	public static Int32Rect Trim(PixelBuffer image, BackgroundEstimate platen, double limitFraction)
	{
		// Truncation toward zero can give a limit of 0, and then nothing is trimmed.
		int limit = (int)(Math.Min(image.Width, image.Height) * limitFraction);

		// A null run, meaning the whole limit was platen, is read as 0, so that edge is not
		// trimmed.
		int left = EdgeTrim.Run(
				limit, 0, offset => ColumnIsPlaten(image, offset, platen))
				.GetValueOrDefault();

		int right = EdgeTrim.Run(
				limit, 0, offset => ColumnIsPlaten(image, image.Width - 1 - offset, platen))
				.GetValueOrDefault();

		int top = EdgeTrim.Run(
				limit, 0, offset => RowIsPlaten(image, offset, platen))
				.GetValueOrDefault();

		int bottom = EdgeTrim.Run(
				limit, 0, offset => RowIsPlaten(image, image.Height - 1 - offset, platen))
				.GetValueOrDefault();

		return EdgeTrim.Bounded(image.Width, image.Height, left, right, top, bottom);
	}

	private static bool ColumnIsPlaten(PixelBuffer image, int x, BackgroundEstimate platen)
	{
		int matches = 0;
		for (int y = 0; y < image.Height; y++)
		{
			if (IsPlaten(image, x, y, platen))
			{
				matches++;
			}
		}

		return IsPlatenLine(matches, image.Height);
	}

	private static bool RowIsPlaten(PixelBuffer image, int y, BackgroundEstimate platen)
	{
		int matches = 0;
		for (int x = 0; x < image.Width; x++)
		{
			if (IsPlaten(image, x, y, platen))
			{
				matches++;
			}
		}

		return IsPlatenLine(matches, image.Width);
	}

	private static bool IsPlaten(PixelBuffer image, int x, int y, BackgroundEstimate platen)
	{
		image.GetBgr(x, y, out byte blue, out byte green, out byte red);
		// This uses the same threshold as the detector's mask, so a pixel counts as platen exactly
		// when the mask marks it background.
		return platen.DistanceFrom(blue, green, red) <= platen.ForegroundThreshold;
	}

	private static bool IsPlatenLine(int matches, int total)
	{
		// Half of the line has to match; an empty line never counts.
		return total > 0 && matches / (double)total >= DetectionParameters.PlatenLineShare;
	}
}
