/*
 * Hands file picks, drag-and-drop, menu commands and settings changes to the MainViewModel held in
 * DataContext, and exposes the current monitor's display scale as two dependency properties for
 * bindings. Paths from Explorer drops and from the open dialog both pass through ChooseScans
 * before LoadAsync, so folders are expanded and unknown files are treated the same way either way.
 * Whether opening or saving is allowed comes from the view model's CanOpen and CanSave, which the
 * constructor re-queries after every view-model change. When the window closes, its placement is
 * handed back to the view model.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ScanFine.Core.Imaging;
using ScanFine.Services;
using ScanFine.ViewModels;

namespace ScanFine;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
        // ViewModel casts DataContext, so this relies on InitializeComponent having set it; the
        // null-conditional skips restoring placement when the settings hold no saved window.
        ViewModel.Settings.Window?.ApplyTo(this);

        // Any change can alter what the commands are allowed to do (they all ask
        // CanOpen / CanSave), so the bound bars re-read them now.
        ViewModel.PropertyChanged += (_, _) => CommandManager.InvalidateRequerySuggested();
    }

    // Screen scale of the monitor this window is shown on; 1.0 at 100% scale.
    public static readonly DependencyProperty DisplayScaleXProperty =
        DependencyProperty.Register(nameof(DisplayScaleX), typeof(double), typeof(MainWindow),
            new PropertyMetadata(1.0));

    public static readonly DependencyProperty DisplayScaleYProperty =
        DependencyProperty.Register(nameof(DisplayScaleY), typeof(double), typeof(MainWindow),
            new PropertyMetadata(1.0));

    public double DisplayScaleX
    {
        get => (double)GetValue(DisplayScaleXProperty);
        private set => SetValue(DisplayScaleXProperty, value);
    }

    public double DisplayScaleY
    {
        get => (double)GetValue(DisplayScaleYProperty);
        private set => SetValue(DisplayScaleYProperty, value);
    }

    // The DPI only exists once the window has a handle, so this is where the first
    // value comes from.
    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        // Reads the DPI of the monitor the window now sits on; OnDpiChanged keeps both scale
        // properties current after a move.
        ReadDisplayScale(VisualTreeHelper.GetDpi(this));
    }

    protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
    {
        base.OnDpiChanged(oldDpi, newDpi);
        ReadDisplayScale(newDpi);
    }

    void ReadDisplayScale(DpiScale dpi)
    {
        DisplayScaleX = dpi.DpiScaleX;
        DisplayScaleY = dpi.DpiScaleY;
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        ViewModel.RememberWindow(WindowPlacement.FromWindow(this));
        base.OnClosing(e);
    }

    /// <summary>
    /// A hard cast that throws if DataContext is not a MainViewModel; the CanExecute handlers use a
    /// pattern match instead so they answer false rather than throwing.
    /// </summary>
    MainViewModel ViewModel => (MainViewModel)DataContext;

    // ---------------------------------------------------------------- drag & drop

    void OnFilesDragOver(object sender, DragEventArgs e)
    {
        // Copy is offered only when the view model accepts opening and the data carries a file
        // list, so the cursor shows refusal otherwise.
        e.Effects = ViewModel.CanOpen && GetDroppedFiles(e) is not null
            ? DragDropEffects.Copy
            : DragDropEffects.None;
        e.Handled = true;
    }

    async void OnFilesDrop(object sender, DragEventArgs e)
    {
        e.Handled = true;

        var paths = GetDroppedFiles(e);
        // GetDroppedFiles yields null when the drop has no file list or it is not a string array.
        if (paths is null || paths.Length == 0) return;

        await ViewModel.LoadAsync(ChooseScans(paths));
    }

    // One pass through a dropped selection, whether it came from Explorer or from
    // the file dialog: the files given directly come first - only the known image
    // files among them, or all of them when none is known - followed by what
    // each dropped folder holds.
    static string[] ChooseScans(string[] paths)
    {
        // Folders are split off first. Example: for a.jpg, notes.txt and a folder holding b.png,
        // where only a.jpg and b.png have known extensions, the result is a.jpg then b.png; with
        // notes.txt as the only direct file it would be kept.
        var directFiles = paths.Where(path => !Directory.Exists(path)).ToArray();
        var scans = directFiles.Where(ImageIo.HasKnownExtension).ToArray();
        return (scans.Length > 0 ? scans : directFiles)
            .Concat(paths.Where(Directory.Exists).SelectMany(Expand))
            .ToArray();
    }

    // A folder's known image files, one level deep; the folder itself when it
    // holds none or cannot be read.
    static IEnumerable<string> Expand(string folder)
    {
        try
        {
            var contents = Directory.EnumerateFiles(folder)
                                    .Where(ImageIo.HasKnownExtension).ToArray();
            // An empty folder is passed on as itself, so LoadAsync still receives it rather than
            // it vanishing.
            return contents.Length > 0 ? contents : [folder];
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // An unreadable folder is likewise passed on as itself instead of failing the whole
            // drop.
            return [folder];
        }
    }

    // ---------------------------------------------------------------- file commands

    async void OnOpenFiles(object sender, ExecutedRoutedEventArgs e)
    {
        var dialog = new Microsoft.Win32.OpenFileDialog
        {
            Title = AppText.OpenDialog.Title,
            Filter = ScanFilter(),
            Multiselect = true
        };

        if (dialog.ShowDialog(this) != true) return;

        await ViewModel.LoadAsync(ChooseScans(dialog.FileNames));
    }

    const string FilterFieldSeparator = "|";
    const string FilterPatternSeparator = ";";
    const string AllFilesPattern = "*.*";
    const string ExtensionPatternFormat = "*{0}";

    // "画像ファイル|<known image patterns>|すべてのファイル|*.*"
    static string ScanFilter()
    {
        // Each known extension becomes a wildcard pattern, e.g. ".png" gives "*.png"; the patterns
        // are joined with ";".
        var imagePatterns = ImageIo.KnownExtensions.Select(extension =>
            string.Format(System.Globalization.CultureInfo.CurrentCulture, ExtensionPatternFormat, extension));

        // Four fields joined with "|" form two description/pattern pairs, the images entry first
        // so it is the dialog's default.
        return string.Join(FilterFieldSeparator,
            AppText.OpenDialog.ImagesEntry, string.Join(FilterPatternSeparator, imagePatterns),
            AppText.OpenDialog.AllFilesEntry, AllFilesPattern);
    }

    void OnClearList(object sender, RoutedEventArgs e) => ViewModel.Clear();

    void OnExit(object sender, RoutedEventArgs e) => Close();

    // ---------------------------------------------------------------- help

    // Created on demand - the folder being absent must not be a dead button.
    void OnOpenSettingsFolder(object sender, RoutedEventArgs e)
    {
        var folder = AppSettings.SettingsFolderPath;
        try
        {
            // Does nothing when the folder already exists; a failure here is reported and the
            // shell is never asked to open it.
            Directory.CreateDirectory(folder);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            ShowLaunchFailure(AppText.SettingsFolderOpenFailedFormat, ex);
            return;
        }

        Open(folder, AppText.SettingsFolderOpenFailedFormat);
    }

    void OnReadMe(object sender, RoutedEventArgs e) =>
        Open("https://scanfine.example/software/ScanFine_ReadMe.html", AppText.ReadMeOpenFailedFormat);

    void Open(string target, string failureFormat)
    {
        try
        {
            // Shell execution lets Windows open a folder or web address with its default handler.
            Process.Start(new ProcessStartInfo(target) { UseShellExecute = true });
        }
        catch (Exception ex) when (ex is Win32Exception or InvalidOperationException)
        {
            ShowLaunchFailure(failureFormat, ex);
        }
    }

    void ShowLaunchFailure(string failureFormat, Exception ex) =>
        MessageBox.Show(this,
            string.Format(System.Globalization.CultureInfo.CurrentCulture,
                failureFormat, ex.Message),
            AppText.WindowTitle,
            MessageBoxButton.OK,
            MessageBoxImage.Warning);

    void OnAbout(object sender, RoutedEventArgs e) => new AboutWindow { Owner = this }.ShowDialog();

    // ---------------------------------------------------------------- settings & save

    async void OnOpenSettings(object sender, RoutedEventArgs e)
    {
        var dialog = new SettingsWindow(ViewModel.Settings) { Owner = this };
        // True only when OnAccept in SettingsWindow set DialogResult; closing any other way
        // discards the edits.
        if (dialog.ShowDialog() != true) return;

        await ViewModel.ApplySettingsAsync(dialog.Result);
    }

    async void OnSave(object sender, ExecutedRoutedEventArgs e) => await ViewModel.SaveAsync();
    /// <summary>
    /// The pattern match answers false rather than throwing while DataContext is not yet a
    /// MainViewModel.
    /// </summary>
    void OnCanOpenFiles(object sender, CanExecuteRoutedEventArgs e)   => e.CanExecute = DataContext is MainViewModel { CanOpen: true };
    void OnCanSave(object sender, CanExecuteRoutedEventArgs e)        => e.CanExecute = DataContext is MainViewModel { CanSave: true };

    void OnTurnLeft(object sender, RoutedEventArgs e)  => ViewModel.Turn(-1);
    void OnTurnRight(object sender, RoutedEventArgs e) => ViewModel.Turn(+1);

    // ---------------------------------------------------------------- helpers

    static string[]? GetDroppedFiles(DragEventArgs e)
    {
        if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return null;
        // The as-cast yields null rather than throwing when the file-drop data is not a string
        // array.
        return e.Data.GetData(DataFormats.FileDrop) as string[];
    }
}
