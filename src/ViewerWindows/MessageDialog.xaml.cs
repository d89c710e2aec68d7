/*
 * Dialog that shows a message with a code in its title, plus optional details revealed by resizing
 * the window.
 */
namespace ViewerWindows
{
    /// <summary>
    /// Interaction logic for MessageDialog.xaml
    /// </summary>
    public sealed partial class MessageDialog : System.Windows.Window
    {
        public MessageDialog(string Message, string Code, string Details)
        {
            this.InitializeComponent();
            this.MessageText.Text = Message;
            this.ValueTextBox.Text = Details;
            this.Title = AppUtilities.AppTitle + StringTable.GetString(-24640245) + Code;
            // 170 is the collapsed height and 300 the expanded one. With no details the toggle
            // button is hidden.
            this.Height = 170;
            if (Details == null)
            {
                this.DetailsButton.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        public static void ShowMessage(string Message, string Code, string Details)
        {
            new MessageDialog(Message, Code, Details) { Topmost = true, }.Show();
        }

        private void DetailsButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The toggle tests for exactly 300, so any other height, including one left by a user
            // resize, expands it.
            if (this.Height == 300)
            {
                this.Height = 170;
                this.DetailsButton.Content = StringTable.GetString(-24640207);
            }
            else
            {
                this.Height = 300;
                this.DetailsButton.Content = StringTable.GetString(-24640218);
            }
        }

        private void OkButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Without a loaded main window, OK ends the whole application instead of just closing
            // the dialog.
            if (MainWindow.GetInstance() != null && MainWindow.GetInstance().IsLoaded)
            {
                this.Close();
            }
            else
            {
                System.Windows.Application.Current.Shutdown();
            }
        }
    }
}
