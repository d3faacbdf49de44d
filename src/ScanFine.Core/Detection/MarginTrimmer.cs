/*
 * Measures, from each edge inward, how many full rows or columns read as bright neutral paper and
 * then as dim neutral shadow, and cuts that many from the frame. Each line is classified by
 * tallying its pixels' colour. Both cuts are capped by a share of the shorter side.
 */
using System.Windows;
using ScanFine.Core.Imaging;

namespace ScanFine.Core.Detection;

/// <summary>
/// Trims bare paper margins, and the shadow just inside them, from the edges of a scan.
/// </summary>
public static class MarginTrimmer
{
	/// <summary>
	/// Returns the part of the image left once the margins are cut from each edge.
	/// </summary>
	public static Int32Rect Trim(PixelBuffer image)
	{
		int shorter = Math.Min(image.Width, image.Height);
		int paperLimit = (int)(shorter * DetectionParameters.MaxMarginFraction);
		// For 1000×800: paperLimit 80, shadowLimit 12.
		int shadowLimit = (int)(shorter * DetectionParameters.MaxShadowFraction);

		int left = Walk(paperLimit, shadowLimit, offset => ClassifyColumn(image, offset));
		int right = Walk(paperLimit, shadowLimit, offset => ClassifyColumn(image, image.Width - 1 - offset));
		int top = Walk(paperLimit, shadowLimit, offset => ClassifyRow(image, offset));
		int bottom = Walk(paperLimit, shadowLimit, offset => ClassifyRow(image, image.Height - 1 - offset));

		// If the trimmed width or height falls below the minimum side, the whole frame is returned
		// instead.
		return EdgeTrim.Bounded(image.Width, image.Height, left, right, top, bottom);
	}

	/// <summary>
	/// Walks inward over paper lines, then over the shadow lines that follow them.
	/// </summary>
	private static int Walk(int paperLimit, int shadowLimit, Func<int, LineKind> classify)
	{
		// Reaching the paper limit without a non-paper line gives null, and that edge is not
		// trimmed at all.
		int? paper = EdgeTrim.Run(paperLimit, 0, offset => classify(offset) == LineKind.Paper);
		if (paper == null)
		{
			return 0;
		}
		// The shadow run starts at the first non-paper line, and zero paper lines still allow edge
		// shadow to be trimmed. If the shadow limit is reached, only the paper is cut.
		int? shadow = EdgeTrim.Run(shadowLimit, paper.Value, offset => classify(offset) == LineKind.Shadow);
		return shadow != null ? paper.Value + shadow.Value : paper.Value;
	}

	private enum LineKind { Paper, Shadow, Artwork }

	private static LineKind ClassifyColumn(PixelBuffer image, int x)
	{
		int paper = 0;
		int neutral = 0;
		for (int y = 0; y < image.Height; y++)
		{
			image.GetBgr(x, y, out byte blue, out byte green, out byte red);
			Tally(blue, green, red, ref paper, ref neutral);
		}
		return Classify(paper, neutral, image.Height);
	}

	private static LineKind ClassifyRow(PixelBuffer image, int y)
	{
		int paper = 0;
		int neutral = 0;
		for (int x = 0; x < image.Width; x++)
		{
			image.GetBgr(x, y, out byte blue, out byte green, out byte red);
			Tally(blue, green, red, ref paper, ref neutral);
		}
		return Classify(paper, neutral, image.Width);
	}

	private static void Tally(byte blue, byte green, byte red, ref int paper, ref int neutral)
	{
		int brightest = Math.Max(blue, Math.Max(green, red));
		int dimmest = Math.Min(blue, Math.Min(green, red));
		// A pixel is neutral when its channel spread is at most MarginMaxChroma, and paper when it
		// is also bright enough; (200, 210, 215) has spread 15 and peak 215, so it is both.
		if (brightest - dimmest > DetectionParameters.MarginMaxChroma)
		{
			return;
		}
		neutral++;
		if (brightest >= DetectionParameters.MarginMinBrightness)
		{
			paper++;
		}
	}

	private static LineKind Classify(int paper, int neutral, int total)
	{
		if (total <= 0)
		{
			return LineKind.Artwork;
		}
		// Paper takes precedence; a line is shadow only when paper falls short but neutral pixels
		// reach the same share.
		if (paper / (double)total >= DetectionParameters.MarginBareShare)
		{
			return LineKind.Paper;
		}

		return neutral / (double)total >= DetectionParameters.MarginBareShare
			? LineKind.Shadow
			: LineKind.Artwork;
	}
}
