using System;
using System.Windows;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Linq;
using System.IO;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
namespace ScanFine;

public partial class AboutWindow : Window
{
    const string IconUri = "pack://application:,,,/app.ico";
    public const double IconSize = 96;
    static BitmapSource? _icon;
    public static BitmapSource AppIcon => _icon ??= LoadIcon();
    static BitmapSource LoadIcon()
    {
        var decoder = BitmapDecoder.Create(new Uri(IconUri), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
        // Takes the smallest frame at least 96 pixels wide, else the widest; frames of 32, 128 and
        // 256 give 128, and frames of 16 and 48 give 48.
        var source = decoder.Frames
            .Where(candidate => candidate.PixelWidth >= IconSize)
            .OrderBy(candidate => candidate.PixelWidth)
            .FirstOrDefault()
            ?? decoder.Frames.MaxBy(candidate => candidate.PixelWidth)!;
        // Frozen, the shared cached bitmap can be used from any thread.
        if (source.CanFreeze) source.Freeze();
        return source;
    }
    public AboutWindow()
    {
        InitializeComponent();
        DataContext = this;
    }

    static readonly Assembly Self = typeof(AboutWindow).Assembly;
    public static string ProductName => Self.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? string.Empty;
    /// <summary>
    /// Prefers the informational version and falls back to the assembly version number.
    /// </summary>
    public static string Version => string.Format(CultureInfo.CurrentCulture, AppText.About.VersionFormat, Self.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? Self.GetName().Version?.ToString());
    public static string Copyright => Self.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright ?? string.Empty;
    public static string SiteUrl => "https://distributor.example/";

    void OnSiteRequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        // Set first, so the event counts as handled whether or not launching succeeds.
        e.Handled = true;
        try
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
        }
        catch (Exception ex) when (ex is Win32Exception or InvalidOperationException)
        {
            ShowSiteFailure(ex);
        }
    }

    void ShowSiteFailure(Exception ex)
    {
        SiteError.Text = string.Format(CultureInfo.CurrentCulture, AppText.About.SiteOpenFailedFormat, ex.Message);
        SiteError.Visibility = Visibility.Visible;
    }
}
