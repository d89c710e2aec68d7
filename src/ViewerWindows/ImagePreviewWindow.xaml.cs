/*
 * Shows a single bitmap in a window; the image is supplied after construction through SetImage,
 * which replaces the displayed source.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace ViewerWindows
{
    public sealed partial class ImagePreviewWindow : Window
    {
        #region Constructors
        public ImagePreviewWindow()
        {
            InitializeComponent();
            this.Title = AppUtilities.AppTitle + StringTable.GetString(-24638764);
        }
        #endregion


        #region Public methods
        public void SetImage(BitmapImage bi)
        {
            this.previewImage.Source = bi;
        }
        #endregion

    }
}
