using System.Windows;
using System.Windows.Threading;

namespace DatabaseViewer
{
    /// <summary>
    /// The program's start: creates the application folders, then opens the main window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Opened files are copied into the temp folder, so it must exist before anything loads.
            AppPaths.EnsureDirectories();
            base.OnStartup(e);
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            AppUtilities.LogException(e.Exception);
            e.Handled = true;
        }
    }
}
