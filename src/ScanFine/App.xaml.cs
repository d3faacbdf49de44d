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
                AppText.UnexpectedFailureFormat,
                e.Exception.Message),
            AppText.WindowTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
        // Marking it handled stops the process from ending; the user is told to reopen if things
        // act oddly.
        e.Handled = true;
    }
}
