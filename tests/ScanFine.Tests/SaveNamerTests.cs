/*
 * Tests how SaveNamer.Resolve picks the path for a corrected copy, using empty files in a
 * temporary folder: suffix and extension by format, numbering past taken names, overwriting, never
 * naming a listed scan, and reusing a previous save.
 */
using ScanFine.Core.Imaging;

namespace ScanFine.Tests;

/// <summary>Each test works in a folder of its own under the temporary folder.</summary>
public sealed class SaveNamerTests : IDisposable
{
    const string Suffix = "_fine";

    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a fresh folder that Dispose
    /// deletes with all its files.
    /// </summary>
    readonly string _folder = Directory.CreateTempSubdirectory("ScanFine.Tests.").FullName;

    public void Dispose() => Directory.Delete(_folder, recursive: true);

    string InFolder(string name) => Path.Combine(_folder, name);

    string Touch(string name)
    {
        string path = InFolder(name);
        File.WriteAllBytes(path, []);
        return path;
    }

    /// <summary>
    /// A null folder puts the copy beside the scan; by default the scan itself is the only listed
    /// scan.
    /// </summary>
    string? Resolve(string source, OutputFormat format = OutputFormat.MatchSource, bool overwrite = false,
        string[]? listed = null, string? replace = null, string suffix = Suffix) =>
        SaveNamer.Resolve(source, null, suffix, format, overwrite, listed ?? [source], replace);

    /// <summary>
    /// MatchSource keeps the scan's own extension with its letter case, except that a TIFF scan
    /// comes out as PNG.
    /// </summary>
    [Theory]
    [InlineData("scan.JPEG", OutputFormat.MatchSource, "scan_fine.JPEG")]
    [InlineData("scan.tif", OutputFormat.MatchSource, "scan_fine.png")]
    [InlineData("scan.png", OutputFormat.Jpeg, "scan_fine.jpg")]
    [InlineData("scan.jpg", OutputFormat.Png, "scan_fine.png")]
    public void Resolve_AddsSuffixAndContainerOfFormat(string scan, OutputFormat format, string expected)
    {
        Assert.Equal(InFolder(expected), Resolve(Touch(scan), format));
    }

    [Fact]
    public void Resolve_NumbersATakenName()
    {
        string scan = Touch("scan.png");
        Touch("scan_fine.png");
        Touch("scan_fine_2.png");

        // With scan_fine and scan_fine_2 taken, the first free number is 3.
        Assert.Equal(InFolder("scan_fine_3.png"), Resolve(scan));
    }

    [Fact]
    public void Resolve_OverwriteGivesThePlainName()
    {
        string scan = Touch("scan.png");
        string taken = Touch("scan_fine.png");

        Assert.Equal(taken, Resolve(scan, overwrite: true));
    }

    [Fact]
    public void Resolve_NeverNamesAListedScan_EvenWithOverwrite()
    {
        string scan = Touch("scan.png");
        string other = Touch("scan_fine.png");

        // An empty suffix would write over the scan itself.
        Assert.Equal(InFolder("scan_2.png"), Resolve(scan, overwrite: true, suffix: ""));
        // Another listed scan holds the plain name.
        Assert.Equal(InFolder("scan_fine_2.png"), Resolve(scan, overwrite: true, listed: [scan, other]));
    }

    [Fact]
    public void Resolve_ReplacesThePreviousSaveOnlyInTheSameContainer()
    {
        string scan = Touch("scan.png");
        string previous = Touch("scan_fine.png");

        Assert.Equal(previous, Resolve(scan, OutputFormat.Png, replace: previous));
        // The previous save is a PNG, so a JPEG save cannot reuse it and takes the plain .jpg
        // name.
        Assert.Equal(InFolder("scan_fine.jpg"), Resolve(scan, OutputFormat.Jpeg, replace: previous));
    }
}
