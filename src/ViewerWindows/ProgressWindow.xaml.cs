/*
 * Progress window that refuses to close until allowed. A close attempt by the user requests
 * cancellation instead and keeps the window open.
 */
namespace ViewerWindows
{
    /// <summary>
    /// Interaction logic for ProgressWindow.xaml
    /// </summary>
    public sealed partial class ProgressWindow : System.Windows.Window
    {
        private bool allowClose;
        private System.Threading.CancellationTokenSource cancellation;

        public ProgressWindow(string Message, System.Threading.CancellationTokenSource cancellation = null)
        {
            this.InitializeComponent();
            this.MessageLabel.Content = Message + StringTable.GetString(-24640148);
            this.cancellation = cancellation;
            this.Title = AppUtilities.AppTitle;
        }

        public bool GetAllowClose()
        {
            return this.allowClose;
        }

        public void SetAllowClose(bool value)
        {
            this.allowClose = value;
        }

        /// <summary>
        /// The owner must call SetAllowClose(true) before closing it. Otherwise each close attempt
        /// only cancels the token source, if one was given, and is itself cancelled.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!GetAllowClose())
            {
                if (this.cancellation != null)
                {
                    this.cancellation.Cancel();
                }
                e.Cancel = true;
            }
        }
    }
}
