using System.Windows.Controls;


namespace ViewerWindows
{
    public sealed partial class HexViewerControl : UserControl
    {
        private System.ComponentModel.Design.ByteViewer binView;

        /// <summary>
        /// Hosts the Windows Forms ByteViewer inside WPF; the host must exist from the XAML before
        /// Child is set.
        /// </summary>
        public HexViewerControl()
        {
            this.InitializeComponent();

            this.binView = new System.ComponentModel.Design.ByteViewer();

            // The host how lets us situate a WinForms control in a WPF window
            this.viewerHost.Child = this.binView;
        }

        // Pass the BLOB column value to the binary viewer
        public void LoadBytes(byte[] bytes)
        {
            this.binView.SetBytes(bytes);
        }   
    }
}
