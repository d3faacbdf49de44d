/*
 * Holds one scanned file's path, processing state, preview images and results for display. The
 * toolkit-generated properties raise change notifications. StateText and HasFailure are computed
 * from State and FailureMessage, so their notifications are raised together with those fields.
 * Corrected, Summary, Turns, TiltDegrees and ElapsedMilliseconds are plain properties that raise
 * none.
 */
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using ScanFine.Core;

namespace ScanFine.ViewModels;

internal sealed partial class ScanItem : ObservableObject
{
    public ScanItem(string sourcePath)
    {
        SourcePath = sourcePath;
        // For example, a source path of "C:\scans\a.png" gives "a.png".
        FileName = Path.GetFileName(sourcePath);
    }

    public string SourcePath { get; }
    public string FileName { get; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(StateText))]
    private ScanState _state;

    [ObservableProperty]
    private BitmapSource? _preview;

    public BitmapSource? Corrected { get; set; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasFailure))]
    private string? _failureMessage;

    [ObservableProperty]
    private string? _savedPath;

    [ObservableProperty]
    private string _statusLine = string.Empty;

    public string Summary { get; set; } = string.Empty;

    public int Turns { get; set; }

    /// <summary>傾き角度（度）。</summary>
    public double TiltDegrees { get; set; }

    public double ElapsedMilliseconds { get; set; }

    public bool HasFailure => FailureMessage is not null;

    public bool AwaitsSaving => State == ScanState.Unsaved;

    public override string ToString() => FileName;

    /// <summary>
    /// Any state not listed, including the enum's default, falls through to the waiting text.
    /// </summary>
    public string StateText => State switch
    {
        ScanState.Working => AppText.State.Working,
        ScanState.Saved => AppText.State.Saved,
        ScanState.Unsaved => AppText.State.Unsaved,
        ScanState.Failed => AppText.State.Failed,
        _ => AppText.State.Waiting,
    };
}
