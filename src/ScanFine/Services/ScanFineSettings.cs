using ScanFine.Core.Detection;
using ScanFine.Core.Imaging;

namespace ScanFine.Services;

/// <summary>
/// The saved settings: one value per entry of the settings dialog, plus where the
/// main window was last closed. A new instance holds the defaults.
/// </summary>
internal sealed record ScanFineSettings
{
    public OutputFormat OutputFormat { get; init; } = OutputFormat.MatchSource;

    /// <summary>Used only when the copy is written as JPEG; 1 to 100.</summary>
    public int JpegQuality { get; init; } = ImageIo.DefaultJpegQuality;

    /// <summary>False saves beside the scan; true saves into <see cref="OutputFolder"/>.</summary>
    public bool SaveToChosenFolder { get; init; }

    /// <summary>Null until a folder is chosen.</summary>
    public string? OutputFolder { get; init; }

    /// <summary>Added to the scan's own name, before the extension.</summary>
    public string NameSuffix { get; init; } = "_fine";

    /// <summary>A share of the shorter side, not a percent; zero switches platen trimming off.</summary>
    public double PlatenTrimLimit { get; init; } = DetectionParameters.DefaultPlatenTrimLimit;

    public bool LimitWidth { get; init; }

    /// <summary>In pixels; used only while <see cref="LimitWidth"/> is on.</summary>
    public int MaxWidth { get; init; } = 1000;

    public bool Overwrite { get; init; }

    public bool TrimPrintMargin { get; init; } = true;

    public bool AutoSave { get; init; } = true;

    /// <summary>Null until the main window has been closed once.</summary>
    public WindowPlacement? Window { get; init; }
}
