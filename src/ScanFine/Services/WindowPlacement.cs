using System.Windows;

namespace ScanFine.Services;

/// <summary>
/// Where a window stood when it was closed: its normal bounds, and whether it was maximized.
/// </summary>
internal sealed record WindowPlacement(double Left, double Top, double Width, double Height, bool Maximized)
{
    /// <summary>
    /// RestoreBounds holds the normal bounds even while the window is maximized or minimized, so a
    /// maximized window reopens maximized and restores to where it was.
    /// </summary>
    public static WindowPlacement FromWindow(Window window)
    {
        Rect bounds = window.RestoreBounds;
        return new WindowPlacement(bounds.Left, bounds.Top, bounds.Width, bounds.Height,
            window.WindowState == WindowState.Maximized);
    }

    public void ApplyTo(Window window)
    {
        // Manual, or the start location set in XAML would move the window again when it is shown.
        window.WindowStartupLocation = WindowStartupLocation.Manual;
        window.Left = Left;
        window.Top = Top;
        window.Width = Width;
        window.Height = Height;
        if (Maximized) window.WindowState = WindowState.Maximized;
    }
}
