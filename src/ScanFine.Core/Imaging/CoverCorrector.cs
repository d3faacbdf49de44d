using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ScanFine.Core.Detection;

namespace ScanFine.Core.Imaging;

/// <summary>
/// Crops the detected rectangle out of the scan and levels it up.
///
/// <para>
/// An axis-aligned rectangle that lies inside the scan is cropped directly, so no
/// pixel is resampled. A tilted one is rotated to the horizontal, using the platen
/// sample as the fill for the triangles the rotation leaves uncovered. Either result
/// may then have its platen border and its print margin trimmed.
/// </para>
/// </summary>
public static class CoverCorrector
{
    /// <summary>
    /// Below one pixel a rectangle has no image to cut; a degenerate detection is
    /// clamped here rather than rejected.
    /// </summary>
    private const int MinOutputSide = 1;

    /// <summary>
    /// Opaque pixels are three bytes — blue, green, red, with no fourth channel.
    /// </summary>
    private const int OpaqueBytesPerPixel = 3;

    /// <summary>
    /// Cuts the rectangle out, then trims the platen border and the print margin in that order; the
    /// result is frozen so it can cross threads.
    /// </summary>
    public static BitmapSource Apply(
        BitmapSource source,
        RotatedRect rect,
        BackgroundEstimate platen,
        double platenTrimLimit,
        bool trimPrintMargin
    )
    {
        // Rounded to whole pixels and never below one: a 0.4-pixel detection still yields a 1×1
        // image.
        int width = Math.Max(MinOutputSide, (int)Math.Round(rect.Width));
        int height = Math.Max(MinOutputSide, (int)Math.Round(rect.Height));

        // Only a straight rectangle with every corner inside the scan is cropped without
        // resampling; anything tilted or overhanging is rendered, so the uncovered part takes the
        // platen colour.
        BitmapSource corrected = DetectionParameters.IsStraight(rect.AngleDegrees)
            && IsWithin(source, rect)
                ? CropAxisAligned(source, rect, width, height)
                : RotateAndCrop(source, rect, width, height, platen.Color);
        // A limit of zero or below switches platen trimming off.
        if (platenTrimLimit > 0)
        {
            corrected = Cropped(
                corrected,
                image => PlatenTrimmer.Trim(image, platen, platenTrimLimit)
            );
        }

        if (trimPrintMargin)
        {
            // Runs on the already platen-trimmed image, so the margin is measured from the
            // object's own edge.
            corrected = Cropped(corrected, MarginTrimmer.Trim);
        }

        // A CroppedBitmap over an unfrozen source may not be freezable, so this is checked rather
        // than assumed.
        if (corrected.CanFreeze)
        {
            corrected.Freeze();
        }
        return corrected;
    }

    private static BitmapSource Cropped(BitmapSource image, Func<PixelBuffer, Int32Rect> trim)
    {
        // The trimmers see a full-size buffer; their rectangle is in the image's own pixels.
        Int32Rect area = trim(PixelBuffer.FromBitmap(image));
        bool uncropped =
            area.X == 0 && area.Y == 0 && area.Width == image.PixelWidth && area.Height == image.PixelHeight;
        // A trim that keeps the whole image returns the same instance instead of wrapping it in
        // another crop.
        return uncropped ? image : new CroppedBitmap(image, area);
    }

    /// <summary>Rotates a corrected image clockwise; the quarter turn is free, no pixel is resampled.</summary>
    public static BitmapSource Turned(BitmapSource image, int quarters)
    {
        // Normalised first, so -1 and 7 both mean three clockwise quarter turns.
        int turns = Angles.NormalizeQuarters(quarters);
        if (turns == 0)
        {
            return image;
        }

        var turned = new TransformedBitmap(image, new RotateTransform(turns * Angles.DegreesPerQuarterTurn));
        if (turned.CanFreeze)
        {
            turned.Freeze();
        }
        return turned;
    }

    /// <summary>
    /// Shrinks a finished image to at most <paramref name="maxWidth"/>, keeping its
    /// aspect ratio; a narrower image is left untouched rather than enlarged.
    /// </summary>
    public static BitmapSource Narrowed(BitmapSource image, int maxWidth)
    {
        // A maxWidth below one means no limit.
        if (maxWidth < 1 || image.PixelWidth <= maxWidth)
        {
            return image;
        }

        double ratio = (double)maxWidth / image.PixelWidth;
        // Height follows the width ratio and never drops below one: 4000×3000 at maxWidth 1000
        // gives 1000×750.
        int height = Math.Max(MinOutputSide, (int)Math.Round(image.PixelHeight * ratio));
        var drawing = new DrawingVisual();
        using (DrawingContext context = drawing.RenderOpen())
        {
            context.DrawImage(image, new Rect(0, 0, maxWidth, height));
        }

        // Set before rendering; the scaling mode is read when the visual is drawn.
        RenderOptions.SetBitmapScalingMode(drawing, BitmapScalingMode.HighQuality);
        var target = new RenderTargetBitmap(maxWidth, height, ImageIo.RenderDpi, ImageIo.RenderDpi, PixelFormats.Pbgra32);
        target.Render(drawing);
        // Re-tags the render, made at RenderDpi, with the source's density and turns it into
        // opaque BGR.
        BitmapSource fitted = WithSourceDpi(target, image);
        if (fitted.CanFreeze)
        {
            fitted.Freeze();
        }
        return fitted;
    }

    private static bool IsWithin(BitmapSource source, RotatedRect rect)
    {
        foreach (Point corner in Corners(rect))
        {
            // Edges equal to the image size are allowed, since a corner lies on a pixel boundary,
            // not a pixel centre.
            if (corner.X < 0 || corner.Y < 0 || corner.X > source.PixelWidth || corner.Y > source.PixelHeight)
            {
                return false;
            }
        }
        return true;
    }

    private static IEnumerable<Point> Corners(RotatedRect rect)
    {
        double radians = Angles.ToRadians(rect.AngleDegrees);
        double cos = Math.Cos(radians);
        double sin = Math.Sin(radians);
        double halfWidth = rect.Width / 2.0;
        double halfHeight = rect.Height / 2.0;

        // Corners go round in order: top-left, top-right, bottom-right, bottom-left in the
        // rectangle's own frame.
        foreach ((double ox, double oy) in new[] { (-1.0, -1.0), (1.0, -1.0), (1.0, 1.0), (-1.0, 1.0) })
        {
            double x = ox * halfWidth;
            double y = oy * halfHeight;
            // Standard rotation of the offset about the centre by the rectangle's angle.
            yield return new Point(rect.Center.X + x * cos - y * sin, rect.Center.Y + x * sin + y * cos);
        }
    }

    private static BitmapSource CropAxisAligned(
        BitmapSource source,
        RotatedRect rect,
        int width,
        int height
    )
    {
        int left = (int)Math.Round(rect.Center.X - rect.Width / 2.0);
        int top = (int)Math.Round(rect.Center.Y - rect.Height / 2.0);

        // Clamping keeps at least one pixel inside the source, so the width and height below stay
        // positive.
        left = Math.Clamp(left, 0, Math.Max(0, source.PixelWidth - 1));
        top = Math.Clamp(top, 0, Math.Max(0, source.PixelHeight - 1));
        // Shrinks the crop instead of letting it run past the right or bottom edge.
        width = Math.Min(width, source.PixelWidth - left);
        height = Math.Min(height, source.PixelHeight - top);

        return new CroppedBitmap(source, new Int32Rect(left, top, width, height));
    }

    private static BitmapSource RotateAndCrop(
        BitmapSource source,
        RotatedRect rect,
        int width,
        int height,
        Color backgroundColor
    )
    {
        // Rotating by the negated angle brings the long axis to the horizontal;
        // the translation then recentres the object in an image of the cropped size.
        var transform = new TransformGroup();
        // Order matters: move the centre to the origin, rotate about it, then move it to the
        // middle of the output.
        transform.Children.Add(new TranslateTransform(-rect.Center.X, -rect.Center.Y));
        transform.Children.Add(new RotateTransform(-rect.AngleDegrees));
        transform.Children.Add(new TranslateTransform(width / 2.0, height / 2.0));

        var drawing = new DrawingVisual();
        using (DrawingContext context = drawing.RenderOpen())
        {
            // Painted first, so any area the rotated scan does not reach shows the platen colour,
            // not transparency.
            context.DrawRectangle(
                new SolidColorBrush(backgroundColor),
                null,
                new Rect(0, 0, width, height)
            );
            context.PushTransform(transform);
            // Drawn at its pixel size, so the transform's coordinates are source pixels whatever
            // the file's DPI.
            context.DrawImage(source, new Rect(0, 0, source.PixelWidth, source.PixelHeight));
            context.Pop();
        }

        RenderOptions.SetBitmapScalingMode(drawing, BitmapScalingMode.HighQuality);

        var target = new RenderTargetBitmap(width, height, ImageIo.RenderDpi, ImageIo.RenderDpi, PixelFormats.Pbgra32);
        target.Render(drawing);
        return WithSourceDpi(target, source);
    }

    /// <summary>
    /// A render target is fixed at <see cref="ImageIo.RenderDpi"/>, so the result is
    /// re-tagged with the density of the source, as opaque BGR. Only the density
    /// changes; no pixel is resampled.
    /// </summary>
    private static BitmapSource WithSourceDpi(BitmapSource rendered, BitmapSource source)
    {
        // Drops alpha; the background fill makes every pixel opaque.
        var opaque = new FormatConvertedBitmap(rendered, PixelFormats.Bgr24, null, 0);
        // Bgr24 rows are packed, so width times three bytes is a valid stride for CopyPixels.
        int stride = opaque.PixelWidth * OpaqueBytesPerPixel;
        byte[] interleaved = new byte[stride * opaque.PixelHeight];
        opaque.CopyPixels(interleaved, stride, 0);
        return BitmapSource.Create(
            opaque.PixelWidth,
            opaque.PixelHeight,
            source.DpiX,
            source.DpiY,
            PixelFormats.Bgr24,
            null,
            interleaved,
            stride
        );
    }
}
