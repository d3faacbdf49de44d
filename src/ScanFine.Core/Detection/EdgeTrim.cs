using System.Windows;

namespace ScanFine.Core.Detection;

/// <summary>
/// Helpers shared by the trimmers that find an edge from the scan itself.
/// </summary>
internal static class EdgeTrim
{
	/// <summary>
	/// Counts lines from start inward while they match; null when the limit is reached
	/// without a line that does not match.
	/// </summary>
	public static int? Run(int limit, int start, Func<int, bool> matches)
	{
		// Start is added to each offset, so a walk can continue from where an earlier one stopped.
		int offset = 0;
		while (offset < limit && matches(start + offset))
		{
			offset++;
		}

		// Reaching the limit returns null, so a caller never trims a whole limit of matching
		// lines.
		return offset < limit ? offset : null;
	}

	/// <summary>
	/// The frame left after trimming, or the whole frame when a side would fall below the minimum.
	/// </summary>
	public static Int32Rect Bounded(int imageWidth, int imageHeight, int left, int right, int top, int bottom) {
		int width = imageWidth - left - right;
		int height = imageHeight - top - bottom;
		// A trim that leaves under 16 pixels on a side is dropped entirely, not clamped.
		if (width < DetectionParameters.MinTrimmedSide
			|| height < DetectionParameters.MinTrimmedSide)
		{
			return new Int32Rect(0, 0, imageWidth, imageHeight);
		}
		return new Int32Rect(left, top, width, height);
	}
}
