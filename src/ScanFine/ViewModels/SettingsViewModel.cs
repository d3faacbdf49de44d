using CommunityToolkit.Mvvm.ComponentModel;
using ScanFine.Core.Imaging;
using ScanFine.Services;

namespace ScanFine.ViewModels;

/// <summary>
/// The values the settings dialog edits; nothing is applied until <see cref="ToSettings"/>.
/// </summary>
internal sealed partial class SettingsViewModel : ObservableObject
{
    /// <summary>The dialog shows the platen trim limit as a percent; the settings keep a fraction.</summary>
    const double PercentPerFraction = 100;

    readonly ScanFineSettings _settings;

    public SettingsViewModel(ScanFineSettings settings)
    {
        _settings = settings;
        _outputFormat = settings.OutputFormat;
        _jpegQuality = settings.JpegQuality;
        _saveToChosenFolder = settings.SaveToChosenFolder;
        _outputFolder = settings.OutputFolder;
        _nameSuffix = settings.NameSuffix;
        _platenTrimPercent = settings.PlatenTrimLimit * PercentPerFraction;
        _limitWidth = settings.LimitWidth;
        _maxWidth = settings.MaxWidth;
        _overwrite = settings.Overwrite;
        _trimPrintMargin = settings.TrimPrintMargin;
        _autoSave = settings.AutoSave;
    }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SavesJpeg), nameof(SavesPng), nameof(MatchesSource))]
    private OutputFormat _outputFormat;

    // One flag per format radio button; checking one selects its format.
    public bool SavesJpeg
    {
        get => OutputFormat == OutputFormat.Jpeg;
        set { if (value) OutputFormat = OutputFormat.Jpeg; }
    }

    public bool SavesPng
    {
        get => OutputFormat == OutputFormat.Png;
        set { if (value) OutputFormat = OutputFormat.Png; }
    }

    public bool MatchesSource
    {
        get => OutputFormat == OutputFormat.MatchSource;
        set { if (value) OutputFormat = OutputFormat.MatchSource; }
    }

    [ObservableProperty]
    private int _jpegQuality;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SavesBesideScan))]
    private bool _saveToChosenFolder;

    /// <summary>The other destination radio button.</summary>
    public bool SavesBesideScan
    {
        get => !SaveToChosenFolder;
        set => SaveToChosenFolder = !value;
    }

    [ObservableProperty]
    private string? _outputFolder;

    [ObservableProperty]
    private string _nameSuffix;

    [ObservableProperty]
    private double _platenTrimPercent;

    [ObservableProperty]
    private bool _limitWidth;

    [ObservableProperty]
    private int _maxWidth;

    [ObservableProperty]
    private bool _overwrite;

    [ObservableProperty]
    private bool _trimPrintMargin;

    [ObservableProperty]
    private bool _autoSave;

    /// <summary>The chosen folder while it still exists; otherwise the dialog starts where it likes.</summary>
    public string? InitialFolderForBrowsing => Directory.Exists(OutputFolder) ? OutputFolder : null;

    /// <summary>The dialog's values as settings; the window placement is kept as it was.</summary>
    public ScanFineSettings ToSettings() => _settings with
    {
        OutputFormat = OutputFormat,
        JpegQuality = JpegQuality,
        SaveToChosenFolder = SaveToChosenFolder,
        OutputFolder = OutputFolder,
        NameSuffix = NameSuffix,
        PlatenTrimLimit = PlatenTrimPercent / PercentPerFraction,
        LimitWidth = LimitWidth,
        MaxWidth = MaxWidth,
        Overwrite = Overwrite,
        TrimPrintMargin = TrimPrintMargin,
        AutoSave = AutoSave,
    };
}
