using System.Globalization;
using System.IO;

namespace ScanFine.Core.Imaging;

/// <summary>Names the corrected copy so the scan itself is never overwritten.</summary>
public static class SaveNamer
{
    /// <summary>
    /// The counter marks an <i>alternative</i> to a save that already exists, set off
    /// by an underscore: <c>…_2.png</c> is the second shot at that name.
    /// </summary>
    private const string SequenceFormat = "_{0}";

    /// <summary>The first alternative a second save of the same name is given.</summary>
    private const int FirstSequence = 2;

    /// <summary>
    /// Bounds the search, so an output folder that already names every candidate
    /// cannot stall the save forever.
    /// </summary>
    private const int MaxSequence = 999;

    /// <summary>
    /// Returns the first path nothing already occupies; <c>null</c> only once
    /// <see cref="MaxSequence"/> candidates are taken, and the caller names that.
    /// </summary>
    public static string? Resolve(
        string sourcePath,
        string? outputFolder,
        string suffix,
        OutputFormat format,
        bool overwrite,
        IReadOnlyCollection<string> droppedScans,
        string? replace
    )
    {
        // An output folder is used as given; it is not checked or created here.
        string folder = ResolveFolder(sourcePath, outputFolder);
        string extension = ImageIo.ExtensionFor(sourcePath, format);
        string stem = Path.GetFileNameWithoutExtension(sourcePath) + suffix;

        // An edit is a save of the image already on the desk: the edited copy replaces
        // its own previous save rather than taking yet another sequence number.
        if (CanReplace(replace, extension, sourcePath, droppedScans))
        {
            // Returned even when that file exists, since replacing it is the point.
            return replace;
        }

        string primary = Path.Combine(folder, stem + extension);
        // A name that matches any dropped scan is never written, even with overwrite on.
        bool droppedPrimary = IsDroppedScan(primary, sourcePath, droppedScans);

        // Overwrite skips the existence check, but only for the primary name.
        if (overwrite && !droppedPrimary)
        {
            return primary;
        }

        if (!droppedPrimary && !File.Exists(primary))
        {
            return primary;
        }

        // Numbering starts at _2, so the plain name counts as the first; at most 998 alternatives
        // are tried.
        for (int sequence = FirstSequence; sequence <= MaxSequence; sequence++)
        {
            string candidate = Path.Combine(
                folder,
                stem + string.Format(CultureInfo.InvariantCulture, SequenceFormat, sequence) + extension
            );
            if (!IsDroppedScan(candidate, sourcePath, droppedScans) && !File.Exists(candidate))
            {
                return candidate;
            }
        }
        return null;
    }

    /// <summary>
    /// The replacement must be in the same container, and must never be one of the scans.
    /// </summary>
    private static bool CanReplace(
        string? replace,
        string extension,
        string sourcePath,
        IReadOnlyCollection<string> droppedScans
    ) =>
        replace is not null
        && string.Equals(Path.GetExtension(replace), extension, StringComparison.OrdinalIgnoreCase)
        && !IsDroppedScan(replace, sourcePath, droppedScans);

    /// <summary>
    /// The source counts as a scan even when it is not in droppedScans.
    /// </summary>
    private static bool IsDroppedScan(string candidate, string sourcePath, IReadOnlyCollection<string> droppedScans) =>
        PathsMatch(candidate, sourcePath) || droppedScans.Any(scan => PathsMatch(candidate, scan));

    /// <summary>Falls back to the scan's own folder when no output folder is configured.</summary>
    private static string ResolveFolder(string sourcePath, string? outputFolder)
    {
        if (!string.IsNullOrWhiteSpace(outputFolder))
        {
            return outputFolder;
        }

        // Falls back to the root, then the current directory, when no parent folder exists.
        return Path.GetDirectoryName(Path.GetFullPath(sourcePath))
            ?? Path.GetPathRoot(sourcePath)
            ?? Directory.GetCurrentDirectory();
    }

    // Paths are compared by their full form, ignoring case.
    private static bool PathsMatch(string left, string right) =>
        string.Equals(Path.GetFullPath(left), Path.GetFullPath(right), StringComparison.OrdinalIgnoreCase);
}
