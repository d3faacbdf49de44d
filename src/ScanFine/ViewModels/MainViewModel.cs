using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using ScanFine.Core.Detection;
using ScanFine.Core.Imaging;
using ScanFine.Services;

namespace ScanFine.ViewModels;

/// <summary>
/// The main window's state: the listed scans, the selected one, and the work that straightens and
/// saves them. Image work runs off the UI thread; the core freezes its bitmaps so they can cross
/// back, and every item is updated on the UI thread.
/// </summary>
internal sealed partial class MainViewModel : ObservableObject
{
    /// <summary>What the worker thread hands back: the corrected image, or why there is none.</summary>
    readonly record struct Correction(BitmapSource? Image, double TiltDegrees, string? Failure);

    public ScanFineSettings Settings { get; private set; } = AppSettings.Load();

    public ObservableCollection<ScanItem> Items { get; } = [];

    [ObservableProperty]
    private ScanItem? _selectedItem;

    [ObservableProperty]
    private string _statusText = AppText.StatusIdle;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanOpen), nameof(CanSave))]
    private bool _isBusy;

    public bool CanOpen => !IsBusy;

    public bool CanSave => !IsBusy && Items.Any(item => item.AwaitsSaving);

    /// <summary>
    /// Lists one item per path, then straightens them one by one; with auto-save on each is
    /// saved as soon as it is corrected.
    /// </summary>
    public async Task LoadAsync(string[] paths)
    {
        ScanItem[] added = [.. paths.Select(path => new ScanItem(path))];
        foreach (ScanItem item in added) Items.Add(item);
        SelectedItem = added.FirstOrDefault() ?? SelectedItem;

        await WhileBusy(async () =>
        {
            foreach (ScanItem item in added)
            {
                if (!await CorrectAsync(item)) continue;

                if (Settings.AutoSave) await SaveItemAsync(item);
                else AwaitSaving(item, AppText.Save.NotSavedYet);
            }
        });
    }

    public Task SaveAsync() => WhileBusy(async () =>
    {
        foreach (ScanItem item in Items.Where(item => item.AwaitsSaving).ToArray())
        {
            await SaveItemAsync(item);
        }
    });

    /// <summary>Turns the selected result a quarter; -1 is counter-clockwise.</summary>
    public void Turn(int direction)
    {
        if (SelectedItem is not { Corrected: { } corrected } item) return;

        item.Turns += direction;
        item.Preview = CoverCorrector.Turned(corrected, item.Turns);
        // SavedPath is kept, so the next save replaces this item's own previous copy.
        AwaitSaving(item, AppText.Save.TurnedNotSavedYet);
    }

    public void Clear()
    {
        Items.Clear();
        SelectedItem = null;
        OnPropertyChanged(nameof(CanSave));
    }

    public async Task ApplySettingsAsync(ScanFineSettings settings)
    {
        Settings = settings;
        await Task.Run(() => AppSettings.Save(settings));
    }

    public void RememberWindow(WindowPlacement placement)
    {
        Settings = Settings with { Window = placement };
        AppSettings.Save(Settings);
    }

    async Task WhileBusy(Func<Task> work)
    {
        IsBusy = true;
        StatusText = AppText.StatusWorking;
        try
        {
            await work();
        }
        finally
        {
            IsBusy = false;
            StatusText = AppText.StatusIdle;
        }
    }

    /// <summary>False when the item failed; its message then says why.</summary>
    async Task<bool> CorrectAsync(ScanItem item)
    {
        item.State = ScanState.Working;
        double platenTrimLimit = Settings.PlatenTrimLimit;
        bool trimPrintMargin = Settings.TrimPrintMargin;
        var stopwatch = Stopwatch.StartNew();
        Correction correction;
        try
        {
            correction = await Task.Run(() => Correct(item.SourcePath, platenTrimLimit, trimPrintMargin));
        }
        catch (Exception)
        {
            correction = new Correction(null, 0, AppText.Failure.Interrupted);
        }

        if (correction.Image is not { } image)
        {
            item.FailureMessage = correction.Failure;
            item.State = ScanState.Failed;
            return false;
        }

        item.Corrected = image;
        item.Preview = image;
        item.TiltDegrees = correction.TiltDegrees;
        item.ElapsedMilliseconds = stopwatch.Elapsed.TotalMilliseconds;
        item.Summary = DetectionParameters.IsStraight(item.TiltDegrees)
            ? Format(AppText.StatusStraightFormat, image.PixelWidth, image.PixelHeight, item.ElapsedMilliseconds)
            : Format(AppText.StatusSuccessFormat, item.TiltDegrees, image.PixelWidth, image.PixelHeight, item.ElapsedMilliseconds);
        return true;
    }

    /// <summary>Runs on a worker thread, so it touches no item.</summary>
    static Correction Correct(string path, double platenTrimLimit, bool trimPrintMargin)
    {
        // A dropped folder reaches here only when it held no scan.
        if (Directory.Exists(path)) return new Correction(null, 0, AppText.Failure.FolderHasNoScans);

        BitmapSource source;
        try
        {
            source = ImageIo.Load(path);
        }
        catch (Exception ex)
        {
            return new Correction(null, 0, Format(AppText.Failure.LoadFailed, ex.Message));
        }

        try
        {
            DetectionResult detection = CoverDetector.Detect(source);
            if (!detection.Succeeded) return new Correction(null, 0, FailureText(detection.Failure));

            BitmapSource corrected = CoverCorrector.Apply(
                source, detection.Rect!.Value, detection.Background, platenTrimLimit, trimPrintMargin);
            return new Correction(corrected, detection.TiltDegrees, null);
        }
        catch (Exception ex)
        {
            return new Correction(null, 0, Format(AppText.Failure.CorrectFailed, ex.Message));
        }
    }

    static string FailureText(DetectionFailure failure) => failure switch
    {
        DetectionFailure.NoForeground => AppText.Failure.NoForeground,
        DetectionFailure.ForegroundTooSmall => AppText.Failure.TooSmall,
        DetectionFailure.NoPlatenInCorners => AppText.Failure.NoPlatenInCorners,
        DetectionFailure.ForegroundFillsImage => AppText.Failure.FillsImage,
        DetectionFailure.OutlineTooSparse => AppText.Failure.OutlineTooSparse,
        DetectionFailure.DegenerateRectangle => AppText.Failure.Degenerate,
        _ => AppText.Failure.Unknown,
    };

    /// <summary>
    /// Writes the item's current preview with the settings of the moment; a failure leaves the
    /// item waiting to be saved, with the reason on its status line.
    /// </summary>
    async Task SaveItemAsync(ScanItem item)
    {
        ScanFineSettings settings = Settings;
        string? folder = settings.SaveToChosenFolder ? settings.OutputFolder : null;
        if (folder is not null && !Directory.Exists(folder))
        {
            AwaitSaving(item, Format(AppText.Save.FolderMissingFormat, folder));
            return;
        }

        string? path = SaveNamer.Resolve(item.SourcePath, folder, settings.NameSuffix, settings.OutputFormat,
            settings.Overwrite, [.. Items.Select(listed => listed.SourcePath)], item.SavedPath);
        if (path is null)
        {
            AwaitSaving(item, AppText.Save.NoFreeName);
            return;
        }

        BitmapSource preview = item.Preview!;
        int maxWidth = settings.LimitWidth ? settings.MaxWidth : 0;
        try
        {
            await Task.Run(() => ImageIo.Save(
                CoverCorrector.Narrowed(preview, maxWidth), path, settings.OutputFormat, settings.JpegQuality));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            AwaitSaving(item, Format(AppText.Save.SaveFailedFormat, ex.Message));
            return;
        }

        item.SavedPath = path;
        item.State = ScanState.Saved;
        item.StatusLine = Join(item.Summary, Format(AppText.Save.SavedFormat, path));
    }

    void AwaitSaving(ScanItem item, string note)
    {
        item.State = ScanState.Unsaved;
        item.StatusLine = Join(item.Summary, note);
        // ScanItem does not announce AwaitsSaving, so the Save command is told here.
        OnPropertyChanged(nameof(CanSave));
    }

    static string Join(string summary, string note) => summary + AppText.StatusSeparator + note;

    static string Format(string format, params object[] args) =>
        string.Format(CultureInfo.CurrentCulture, format, args);
}
