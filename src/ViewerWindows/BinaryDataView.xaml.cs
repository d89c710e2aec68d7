/*
 * Shows query results in a grid and binary items in a list, and lets the user preview, view or
 * save them. A grid cell is read from the row's DataRowView at the index of the cell's grid
 * column. Selection changes enable the preview and save-cell items only for a single BinaryData
 * cell, and their click handlers then act on the first selected cell. List actions use the
 * selected BinaryData directly, and images open in an ImagePreviewWindow, either from the cached
 * Image or decoded from the raw bytes.
 */
using System.Linq;

namespace ViewerWindows
{
    /// <summary>
    /// Interaction logic for BinaryDataView.xaml
    /// </summary>
    public sealed partial class BinaryDataView : System.Windows.Controls.UserControl
    {
        private QueryResultModel view;

        /// <summary>
        /// The model becomes the DataContext, so bindings in the markup read from it.
        /// </summary>
        public BinaryDataView(QueryResultModel View)
        {
            this.View = View;
            this.InitializeComponent();
            this.DataContext = View;
        }

        public QueryResultModel View
        {
            get
            {
                return this.view;
            }
            set
            {
                this.view = value;
            }
        }

        /// <summary>
        /// F5 in the search box asks the main window to refresh its active tab.
        /// </summary>
        private void SearchBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.F5)
            {
                MainWindow.GetInstance().RefreshActiveTab();
            }
        }

        /// <summary>
        /// Each generated column has its header rewritten by replacing one looked-up string with
        /// another, and gets a fixed width of 100.
        /// </summary>
        private void RecordGrid_AutoGeneratingColumn(object sender, System.Windows.Controls.DataGridAutoGeneratingColumnEventArgs e)
        {
            string header = e.Column.Header.ToString();
            e.Column.Header = header.Replace(StringTable.GetString(-24640046), StringTable.GetString(-24640038));
            e.Column.Width = new System.Windows.Controls.DataGridLength(100);
        }

        /// <summary>
        /// Anything other than exactly one selected cell, or a single cell that does not hold
        /// BinaryData, falls through and disables both items. This gating is what lets the click
        /// handlers below take the first selected cell.
        /// </summary>
        private void RecordGrid_SelectedCellsChanged(object sender, System.Windows.Controls.SelectedCellsChangedEventArgs e)
        {
            if (this.RecordGrid.SelectedCells.Count == 1)
            {
                System.Windows.Controls.DataGridCellInfo cell = this.RecordGrid.SelectedCells.First();
                if ((cell.Item as System.Data.DataRowView)[this.RecordGrid.Columns.IndexOf(cell.Column)] is DatabaseViewer.Core.BinaryData)
                {
                    this.OpenPreviewMenuItem.IsEnabled = true;
                    this.SaveCellMenuItem.IsEnabled = true;
                    return;
                }
            }
            this.OpenPreviewMenuItem.IsEnabled = false;
            this.SaveCellMenuItem.IsEnabled = false;
        }

        private void OpenPreviewMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Relies on the selection handler enabling this item only for one BinaryData cell. The
            // null check still skips a non-binary value.
            System.Windows.Controls.DataGridCellInfo cell = this.RecordGrid.SelectedCells.First();
            DatabaseViewer.Core.BinaryData binaryData = (cell.Item as System.Data.DataRowView)[this.RecordGrid.Columns.IndexOf(cell.Column)] as DatabaseViewer.Core.BinaryData;
            if (binaryData != null)
            {
                HexViewerWindow window = new HexViewerWindow();
                window.LoadData(binaryData.Data);
                window.Show();
            }
        }

        /// <summary>
        /// The original source may be an inner visual, so the walk climbs the visual tree to the
        /// nearest Control. Only a control whose type name matches the looked-up string opens the
        /// image.
        /// </summary>
        private void FileList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.DependencyObject source = (System.Windows.DependencyObject)e.OriginalSource;
            while (!(source is System.Windows.Controls.Control))
            {
                source = System.Windows.Media.VisualTreeHelper.GetParent(source);
            }
            if (source.GetType().Name == StringTable.GetString(-24640063))
            {
                DatabaseViewer.Core.BinaryData binaryData = this.FileList.SelectedItem as DatabaseViewer.Core.BinaryData;
                // Uses the Image already stored on the item rather than decoding Data.
                this.ShowImage(binaryData.Image);
            }
        }

        private void ShowImageMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DatabaseViewer.Core.BinaryData binaryData = this.FileList.SelectedItem as DatabaseViewer.Core.BinaryData;
            // Decodes the raw bytes each time. The second argument tells LoadImage whether the
            // signature marks the data as SVG.
            this.ShowImage(AppUtilities.LoadImage(binaryData.Data, binaryData.Signature.ImageType == DatabaseViewer.Core.ImageType.Svg, false));
        }

        private void ShowImage(System.Windows.Media.Imaging.BitmapImage image)
        {
            ImagePreviewWindow window = new ImagePreviewWindow();
            window.Show();
            window.SetImage(image);
        }

        private void SaveFileMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DatabaseViewer.Core.BinaryData binaryData = this.FileList.SelectedItem as DatabaseViewer.Core.BinaryData;
            byte[] data = binaryData.Data;
            if (data != null)
            {
                string extension = binaryData.GetFilenameExtension();
                Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
                // The suggested name is a looked-up format string filled with the extension built
                // from the signature, so this path needs Signature to be set.
                dialog.FileName = string.Format(StringTable.GetString(-24640010), extension);
                dialog.Filter = StringTable.GetString(-24640026);

                // ShowDialog returns a nullable bool, and only an explicit true, a confirmed path,
                // writes the file.
                if (dialog.ShowDialog() == true)
                {
                    // Any exception from writing is caught and reported in an error box instead of
                    // propagating.
                    try
                    {
                        System.IO.File.WriteAllBytes(dialog.FileName, data);
                        System.Windows.MessageBox.Show(StringTable.GetString(-24640486), AppUtilities.AppTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                    }
                    catch
                    {
                        System.Windows.MessageBox.Show(StringTable.GetString(-24640456), AppUtilities.AppTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    }
                }
            }
        }

        private void SaveCellMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DatabaseViewer.Core.BinaryData binaryData = (this.RecordGrid.SelectedCells.First().Item as System.Data.DataRowView)[this.RecordGrid.Columns.IndexOf(this.RecordGrid.SelectedCells.First().Column)] as DatabaseViewer.Core.BinaryData;
            if (binaryData != null)
            {
                Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
                // Cells get a fixed looked-up file name, since no extension is derived here.
                dialog.FileName = StringTable.GetString(-24640428);
                dialog.Filter = StringTable.GetString(-24640026);
                if (dialog.ShowDialog() == true)
                {
                    try
                    {
                        System.IO.File.WriteAllBytes(dialog.FileName, binaryData.Data);
                        System.Windows.MessageBox.Show(StringTable.GetString(-24640441), AppUtilities.AppTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                    }
                    catch
                    {
                        System.Windows.MessageBox.Show(StringTable.GetString(-24640410), AppUtilities.AppTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    }
                }
            }
        }
    }
}
