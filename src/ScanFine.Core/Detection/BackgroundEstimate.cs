using ScanFine.Core.Imaging;
using Media = System.Windows.Media;

namespace ScanFine.Core.Detection;

/// <summary>
/// What the scanner saw around the document, sampled from the four corners of the
/// frame. Trimming a platen and filling a corrected cover both use this one colour.
/// </summary>
public sealed class BackgroundEstimate
{
    private BackgroundEstimate(byte blue, byte green, byte red, double spread, double cornerSpread)
    {
        Blue = blue;
        Green = green;
        Red = red;
        Spread = spread;
        CornerSpread = cornerSpread;
        Color = Media.Color.FromRgb(red, green, blue);
        // Four times the spread, held between 24 and 96: a spread of 3 gives 24, 10 gives 40, 30
        // gives 96.
        ForegroundThreshold = Math.Min(
            DetectionParameters.MaxForegroundThreshold,
            Math.Max(
                DetectionParameters.BaseForegroundThreshold,
                (int)Math.Round(spread * DetectionParameters.BackgroundSpreadFactor)
            )
        );
    }

    public byte Blue { get; }

    public byte Green { get; }

    public byte Red { get; }

    /// <summary>Typical deviation of a corner pixel from their median, in 8-bit levels.</summary>
    public double Spread { get; }

    /// <summary>
    /// The median of the <i>per-corner</i> spreads: what one corner alone varies by,
    /// not how far the corners differ from each other.
    /// </summary>
    public double CornerSpread { get; }

    public Media.Color Color { get; }

    public int ForegroundThreshold { get; }

    /// <summary>
    /// A removable platen is a single flat colour, so its corners barely vary. This
    /// guard keeps a cover whose corner happens to touch the object from being eaten
    /// away as though it were background.
    /// </summary>
    public bool LooksLikePlaten => CornerSpread < DetectionParameters.MaxPlatenCornerSpread;

    public static BackgroundEstimate FromCorners(PixelBuffer image)
    {
        // Corner squares are up to 24 pixels on a side but never larger than half the short edge,
        // so on an image at least two pixels wide and high they do not overlap.
        int size = Math.Min(DetectionParameters.CornerSampleSize, Math.Min(image.Width, image.Height) / 2);
        // At least one pixel, so a one-pixel-wide image still gets a sample.
        size = Math.Max(1, size);

        var blues = new List<byte>();
        var greens = new List<byte>();
        var reds = new List<byte>();
        var cornerSpreads = new List<double>();

        foreach ((int originX, int originY) in CornerOrigins(image, size))
        {
            var cornerBlues = new List<byte>();
            var cornerGreens = new List<byte>();
            var cornerReds = new List<byte>();
            for (int y = originY; y < originY + size; y++)
            {
                for (int x = originX; x < originX + size; x++)
                {
                    image.GetBgr(x, y, out byte blue, out byte green, out byte red);
                    cornerBlues.Add(blue);
                    cornerGreens.Add(green);
                    cornerReds.Add(red);
                }
            }

            // Each corner's spread is kept apart before the samples are pooled for the overall
            // spread.
            cornerSpreads.Add(SpreadOf(cornerBlues, cornerGreens, cornerReds));
            blues.AddRange(cornerBlues);
            greens.AddRange(cornerGreens);
            reds.AddRange(cornerReds);
        }

        return new BackgroundEstimate(
            Median(blues),
            Median(greens),
            Median(reds),
            SpreadOf(blues, greens, reds),
            Median(cornerSpreads)
        );
    }

    /// <summary>Median distance from the median colour, across all three channels at once.</summary>
    private static double SpreadOf(List<byte> blues, List<byte> greens, List<byte> reds)
    {
        byte blue = Median(blues);
        byte green = Median(greens);
        byte red = Median(reds);

        var distances = new List<double>(blues.Count);
        for (int i = 0; i < blues.Count; i++)
        {
            distances.Add(ChannelDistance(blues[i], greens[i], reds[i], blue, green, red));
        }
        return Median(distances);
    }

    /// <summary>Chebyshev distance across the three channels.</summary>
    public int DistanceFrom(byte blue, byte green, byte red) =>
        (int)ChannelDistance(blue, green, red, Blue, Green, Red);

    private static double ChannelDistance(
        byte blue,
        byte green,
        byte red,
        byte referenceBlue,
        byte referenceGreen,
        byte referenceRed
    ) =>
        Math.Max(
            Math.Abs(blue - referenceBlue),
            Math.Max(Math.Abs(green - referenceGreen), Math.Abs(red - referenceRed))
        );

    private static IEnumerable<(int X, int Y)> CornerOrigins(PixelBuffer image, int size)
    {
        yield return (0, 0);
        yield return (image.Width - size, 0);
        yield return (0, image.Height - size);
        yield return (image.Width - size, image.Height - size);
    }

    private static byte Median(List<byte> values)
    {
        byte[] sorted = [.. values];
        Array.Sort(sorted);
        // Upper median for an even count; all callers pass a non-empty list.
        return sorted[sorted.Length / 2];
    }

    private static double Median(List<double> values)
    {
        double[] sorted = [.. values];
        Array.Sort(sorted);
        return sorted[sorted.Length / 2];
    }
}
