using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ScanFine.Services;
using ScanFine.ViewModels;

namespace ScanFine;

public partial class SettingsWindow : Window
{
    readonly SettingsViewModel _viewModel;

    internal SettingsWindow(ScanFineSettings settings)
    {
        _viewModel = new SettingsViewModel(settings);
        InitializeComponent();
        DataContext = _viewModel;
    }

    internal ScanFineSettings Result => _viewModel.ToSettings();

    void OnBrowseFolder(object sender, RoutedEventArgs e)
    {
        var dialog = new Microsoft.Win32.OpenFolderDialog
        {
            Title = AppText.Settings.DestinationHeader
        };
        // The initial folder is set only when the view model offers one.
        if (_viewModel.InitialFolderForBrowsing is { } initialFolder) dialog.InitialDirectory = initialFolder;
        // The chosen folder is kept only on OK; cancel leaves the current folder.
        if (dialog.ShowDialog(this) == true) _viewModel.OutputFolder = dialog.FolderName;
    }

    // The wheel moves a slider one of its own ticks from the nearest tick, so it
    // always lands on the tick grid; sliders without ticks are left to their
    // default handling.
    void OnSliderWheel(object sender, MouseWheelEventArgs e)
    {
        // A tick frequency of zero or below would divide by zero or never step, so those sliders
        // keep the default wheel.
        if (sender is not Slider slider || slider.TickFrequency <= 0) return;

        e.Handled = true;
        // Example: min 0, tick 5, value 12 rounds to tick 2; a wheel up gives 15, down gives 5.
        var ticks = Math.Round((slider.Value - slider.Minimum) / slider.TickFrequency);
        slider.Value = Math.Clamp(
            slider.Minimum + (ticks + Math.Sign(e.Delta)) * slider.TickFrequency,
            slider.Minimum, slider.Maximum);
    }

    void OnAccept(object sender, RoutedEventArgs e)
    {
        // Setting DialogResult closes the window and makes ShowDialog return true for the caller.
        DialogResult = true;
    }
}
