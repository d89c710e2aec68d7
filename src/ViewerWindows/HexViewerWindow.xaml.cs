/*
 * Window that titles itself from the application title and a looked-up suffix, and passes bytes
 * straight to its HexView control.
 */
namespace ViewerWindows
{
    /// <summary>
    /// Interaction logic for HexViewerWindow.xaml
    /// </summary>
    public sealed partial class HexViewerWindow : System.Windows.Window
    {
        public HexViewerWindow()
        {
            this.InitializeComponent();
            this.Title = AppUtilities.AppTitle + StringTable.GetString(-24638871);
        }

        public void LoadData(byte[] bytes)
        {
            this.HexView.LoadBytes(bytes);
        }
    }
}
