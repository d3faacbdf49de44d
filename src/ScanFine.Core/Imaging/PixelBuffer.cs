using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ScanFine.Core.Imaging;

/// <summary>
/// An in-memory BGRA32 image, decoupled from <see cref="BitmapSource"/> so the
/// detector never touches a WPF object.
/// </summary>
/// <remarks>
/// The pixels are copied out once, as packed BGRA, and every later method reads only
/// those bytes, so the buffer can be read from many tasks at once.
/// </remarks>
public sealed class PixelBuffer
{
    /// <summary>One blue, green, red and alpha byte.</summary>
    public const int BytesPerPixel = 4;

    /// <summary>The offsets of each channel inside one pixel.</summary>
    private const int OffsetBlue = 0;
    private const int OffsetGreen = 1;
    private const int OffsetRed = 2;

    private PixelBuffer(int width, int height, byte[] pixels)
    {
        Width = width;
        Height = height;
        Pixels = pixels;
    }

    public int Width { get; }

    public int Height { get; }

    /// <summary>Width times <see cref="BytesPerPixel"/>; there is never any padding to skip.</summary>
    public int Stride => Width * BytesPerPixel;

    /// <summary>Packed BGRA, row by row, left to right.</summary>
    public byte[] Pixels { get; }

    public int LongEdge => Math.Max(Width, Height);

    public static PixelBuffer FromBitmap(BitmapSource source) =>
        FromBitmap(source, Math.Max(source.PixelWidth, source.PixelHeight));

    /// <summary>
    /// Reads <paramref name="source"/> into a buffer whose long edge is at most
    /// <paramref name="longEdge"/>. Only ever shrinks.
    /// </summary>
    public static PixelBuffer FromBitmap(BitmapSource source, int longEdge)
    {
        BitmapSource shrunk = Scale(source, longEdge);
        // Every buffer ends up as Bgra32, which GetBgr and Stride rely on.
        BitmapSource normalized = shrunk.Format == PixelFormats.Bgra32
            ? shrunk
            : new FormatConvertedBitmap(shrunk, PixelFormats.Bgra32, null, 0);

        int width = normalized.PixelWidth;
        int height = normalized.PixelHeight;
        int stride = width * BytesPerPixel;
        var pixels = new byte[stride * height];
        normalized.CopyPixels(pixels, stride, 0);
        return new PixelBuffer(width, height, pixels);
    }

    public void GetBgr(int x, int y, out byte blue, out byte green, out byte red)
    {
        // No bounds check; x and y must lie inside the buffer.
        int index = y * Stride + x * BytesPerPixel;
        blue = Pixels[index + OffsetBlue];
        green = Pixels[index + OffsetGreen];
        red = Pixels[index + OffsetRed];
    }

    private static BitmapSource Scale(BitmapSource source, int longEdge)
    {
        int longest = Math.Max(source.PixelWidth, source.PixelHeight);
        if (longest <= longEdge)
        {
            return source;
        }

        // One factor for both axes keeps the aspect ratio: 6000×4000 at 1500 becomes 1500×1000.
        double scale = (double)longEdge / longest;
        return new TransformedBitmap(source, new ScaleTransform(scale, scale));
    }
}
