using System.Windows;
using System.Windows.Threading;

namespace ScanFine;

/// <summary>
/// Entry point. The start window and the unhandled-exception handler are set
/// in the .xaml file.
/// </summary>
public partial class App : Application
{
    /// <summary>
    /// Shows the message of any exception the dispatcher did not catch and keeps the app running.
    /// </summary>
    void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        MessageBox.Show(
            string.Format(System.Globalization.CultureInfo.CurrentCulture,
                "予期しない問題が起きました。\n\n{0}\n\n動作がおかしいときは ScanFine を開き直してください。",
                e.Exception.Message),
            "ScanFine", MessageBoxButton.OK, MessageBoxImage.Warning);
        // Marking it handled stops the process from ending; the user is told to reopen if things
        // act oddly.
        e.Handled = true;
    }
}
