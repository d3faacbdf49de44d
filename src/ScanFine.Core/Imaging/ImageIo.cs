using System.IO;
using System.Windows.Media.Imaging;

namespace ScanFine.Core.Imaging;

/// <summary>Decodes scans and saves corrected copies.</summary>
public static class ImageIo
{
    /// <summary>The lossless container.</summary>
    public const string PngExtension = ".png";

    /// <summary>The lossy container.</summary>
    public const string JpegExtension = ".jpg";

    /// <summary>Written under a random name, then swapped in, so a failure cannot leave a truncated file behind.</summary>
    private const string PartialExtension = ".partial";

    /// <summary>
    /// Used when the caller gives no quality of its own; the encoder takes 1 to 100.
    /// </summary>
    public const int DefaultJpegQuality = 92;

    /// <summary>
    /// The density every render target is built at; the source density is stamped
    /// back on afterwards, so a preview stays at print size.
    /// </summary>
    public const double RenderDpi = 96;

    /// <summary>Suffixes that are already JPEG; every other decodable source stays PNG.</summary>
    public static readonly string[] JpegExtensions = [".jpg", ".jpeg", ".jpe", ".jfif"];

    /// <summary>The other containers a scan is accepted in.</summary>
    private static readonly string[] LosslessExtensions =
        [".png", ".bmp", ".dib", ".tif", ".tiff", ".gif", ".webp", ".heic", ".heif", ".avif", ".jxr", ".wdp"];

    /// <summary>
    /// JPEG suffixes come first; any entry here is accepted regardless of case.
    /// </summary>
    public static readonly string[] KnownExtensions = [.. JpegExtensions, .. LosslessExtensions];

    public static bool HasKnownExtension(string path) =>
        KnownExtensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Loads the whole image up front so no file handle stays locked, which matters once
    /// a batch writes its outputs back into the same folder it read the scans from.
    /// </summary>
    public static BitmapSource Load(string path)
    {
        var decoder = new BitmapImage();
        decoder.BeginInit();
        // OnLoad reads the whole file during EndInit, which releases the file.
        decoder.CacheOption = BitmapCacheOption.OnLoad;
        // Keeps the decoded format, so a greyscale or 16-bit scan is not converted on load.
        decoder.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
        decoder.UriSource = new Uri(Path.GetFullPath(path));
        decoder.EndInit();
        // Frozen so it can be handed to worker threads.
        decoder.Freeze();
        return decoder;
    }

    /// <summary>
    /// <see cref="OutputFormat.MatchSource"/> keeps a JPEG scan a JPEG, since that is what
    /// the scanner wrote; every other source becomes a PNG.
    /// </summary>
    public static string ExtensionFor(string sourcePath, OutputFormat format) =>
        format switch
        {
            OutputFormat.Png => PngExtension,
            OutputFormat.Jpeg => JpegExtension,
            _ => IsJpeg(sourcePath) ? Path.GetExtension(sourcePath) : PngExtension,
        };

    public static void Save(BitmapSource image, string path, OutputFormat format, int jpegQuality)
    {
        BitmapEncoder encoder;
        BitmapSource toEncode;

        // MatchSource chooses by the destination's suffix, which ExtensionFor has already set from the
        // source.
        if (format == OutputFormat.Jpeg || (format == OutputFormat.MatchSource && IsJpeg(path)))
        {
            encoder = new JpegBitmapEncoder { QualityLevel = jpegQuality };
            // JPEG has no alpha channel, so anything other than Bgr24 is converted first.
            toEncode = image.Format == System.Windows.Media.PixelFormats.Bgr24
                ? image
                : new FormatConvertedBitmap(image, System.Windows.Media.PixelFormats.Bgr24, null, 0);
        }
        else
        {
            encoder = new PngBitmapEncoder();
            toEncode = image;
        }

        encoder.Frames.Add(BitmapFrame.Create(toEncode));

        // A bare file name has no folder; then the file goes to the current directory.
        string? folder = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(folder))
        {
            Directory.CreateDirectory(folder);
        }

        WriteWhole(encoder, path, folder);
    }

    /// <summary>
    /// Encoding straight into the destination would leave a truncated, undecodable
    /// file behind if the write fails midway, and <see cref="SaveNamer"/> would then
    /// treat that file as a real output from the previous run.
    /// </summary>
    private static void WriteWhole(BitmapEncoder encoder, string path, string? folder)
    {
        // The partial file sits in the destination folder, so the final move stays on one volume.
        string partial = PartialPath(folder);
        try
        {
            using (var stream = new FileStream(partial, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                encoder.Save(stream);
            }

            // Overwrites, because SaveNamer may have chosen to replace an existing save.
            File.Move(partial, path, overwrite: true);
        }
        catch
        {
            Discard(partial);
            // Rethrows the original error after cleanup.
            throw;
        }
    }

    /// <summary>
    /// A random name, so two saves into the same folder never share one partial file.
    /// </summary>
    private static string PartialPath(string? folder) =>
        Path.Combine(
            folder ?? string.Empty,
            Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + PartialExtension
        );

    private static void Discard(string partial)
    {
        try
        {
            File.Delete(partial);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // The failure being reported is the save itself.
        }
    }

    private static bool IsJpeg(string path) =>
        JpegExtensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase);
}
