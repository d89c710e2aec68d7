/*
 * Shows the application's title and version, and starts a fixed target through Process.Start when
 * the website label is clicked.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace ViewerWindows
{
    public sealed partial class AboutWindow : Window
    {
        #region Constructors
        public AboutWindow()
        {
            InitializeComponent();
            this.Title = AppUtilities.AppTitle + StringTable.GetString(-24638505);

            Version v = AppUtilities.AppVersion;
            // Only Major, Minor and Build are formatted in; the Revision number is not shown.
            versionLabel.Content = string.Format(StringTable.GetString(-24638528), v.Major, v.Minor, v.Build);
        }
        #endregion

        // Close the window
        private void OnClose(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        // Click event of the website label to start the website, when clicked
        private void OnWebsiteClick(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start(StringTable.GetString(-24638466));
        }

    }
}
