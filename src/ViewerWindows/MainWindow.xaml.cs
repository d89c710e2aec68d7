/*
 * Main window: a tree of loaded database files and closable query tabs. Databases come from a
 * single file, checked against the header signature and loaded on the UI thread, or from a folder
 * scan on a background task that reports back through UI-thread continuations. Loaded entries go
 * into browserState's collection, which feeds the tree, and browserState also holds the
 * tab-numbering counter. Right-clicking a node selects it, which picks its context menu; menu
 * commands open a tab holding a QueryResultModel in a BinaryDataView, and RefreshActiveTab re-runs
 * the selected tab's SQL.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Data;
using System.Collections.Generic;
using DatabaseViewer.Core;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ViewerWindows
{
    public sealed partial class MainWindow : Window
    {
        /// <summary>
        /// Set by each constructed window and returned by GetInstance; it is null until the first
        /// MainWindow exists.
        /// </summary>
        static MainWindow singleton;
        /// <summary>
        /// Shared between starting a scan and its outcome handlers, which close it; a newer scan
        /// overwrites it.
        /// </summary>
        ProgressWindow waitingWindow;
        BrowserState browserState;

        public MainWindow()
        {
            this.InitializeComponent();

            singleton = this;

            browserState = new BrowserState();
            this.treeView.ItemsSource = browserState.GetFiles();

            this.Title = AppUtilities.AppTitle;
            // Runs on the UI thread during construction, before any scan asks UiContext for the
            // scheduler its continuations run on.
            UiContext.Capture();
        }

        public static MainWindow GetInstance()
        {
            return singleton;
        }

        private static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            // Walks the visual parent chain from the clicked element; a click outside any node
            // yields null.
            while (source != null && !(source is TreeViewItem))
                source = VisualTreeHelper.GetParent(source);

            return source as TreeViewItem;
        }

        private void OnCloseTab(object sender, TabSelectedEventArgs e)
        {
            // Removing a tab does not lower the counter in browserState, so tab numbers are not
            // reused.
            this.tabControl.Items.Remove(e.GetTabItem());
        }

        public void RefreshActiveTab()
        {
            TabItem tab = this.tabControl.SelectedItem as TabItem;
            if (tab != null)
            {
                try
                {
                    // The tab's content is expected to be a BinaryDataView; its model supplies
                    // both the SQL and the connection it runs on.
                    QueryResultModel model = (tab.Content as BinaryDataView).View;
                    DataTable dataTable = DatabaseLoader.RunQuery(model.Schema.GetConnection(), model.Sql);
                    // Assigning Data and Images raises PropertyChanged, which is how the bound
                    // view picks up the new rows; a failing query leaves the previous values in
                    // place.
                    model.Data = dataTable.DefaultView;
                    model.Images = ImageLoader.LoadImages(dataTable);
                }
                catch (Exception ex)
                {
                    AppUtilities.LogExceptionWithMessage(StringTable.GetString(-24639038), ex);
                }
            }
        }
 
        #region Event Handlers - Menus 

        private void OnOpenFile(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = StringTable.GetString(-24638994);
            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    string file = openFileDialog.FileName;

                    // The signature check runs before loading; an unreadable file throws here and
                    // is logged by the catch below.
                    if (FileScanner.IsDatabaseFile(file))
                    {
                        DatabaseLoader ds = new DatabaseLoader();
                        List<String> files = new List<string>();
                        files.Add(file);
                        List<DatabaseFile> dbList = ds.LoadDatabases(files);
                        // The tree view's ItemsSource was set from GetFiles at construction, so
                        // entries added here appear in the tree.
                        foreach (DatabaseFile db in dbList)
                            browserState.GetFiles().Add(db);
                    }
                    else
                        MessageBox.Show(StringTable.GetString(-24639439), AppUtilities.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                catch (Exception exc)
                {
                    AppUtilities.LogExceptionWithMessage(StringTable.GetString(-24639396), exc);
                }
            }
        }

        private void OnOpenFolder(object sender, RoutedEventArgs e)
        { 
            CommonOpenFileDialog folderDialog = new CommonOpenFileDialog();
            folderDialog.IsFolderPicker = true;
            if (folderDialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                string folder = folderDialog.FileName;

                // The progress window receives the token source, while RunSearch gets only its
                // token.
                CancellationTokenSource cancelTokenSource = new CancellationTokenSource();
                waitingWindow = new ProgressWindow(StringTable.GetString(-24639344), cancelTokenSource);
                waitingWindow.Show();

                // Returns at once; the scan ends in one of the continuations RunSearch registers.
                RunSearch(cancelTokenSource.Token, folder, false);
            }
        }

        private void RunSearch(CancellationToken cancellationToken, string folder, bool recurse)
        {
            var parameters = new 
            {
                Ct = cancellationToken,
                FolderName = folder,
                FolderRecurse = recurse
            };

            // Runs off the UI thread on the default scheduler; because the token is passed, a
            // cancellation before start leaves the task canceled without running, and an
            // OperationCanceledException for that token thrown inside, as FileScanner does, ends
            // it canceled rather than faulted.
            Task<List<DatabaseFile>> scanTask = Task.Factory.StartNew(() =>
            {
                FileScanner fs = new FileScanner(parameters.Ct);
                DatabaseLoader ds = new DatabaseLoader(parameters.Ct);
                List<String> files = fs.FindDatabaseFiles(parameters.FolderName, parameters.FolderRecurse);
                return ds.LoadDatabases(files);
            }, parameters.Ct, TaskCreationOptions.None, System.Threading.Tasks.TaskScheduler.Default);
            // The three continuation options are mutually exclusive, so at most one handler runs,
            // and each is scheduled through UiContext so it may touch windows.
            scanTask.ContinueWith((task) =>
            {
                // Registered with CancellationToken.None, since a continuation tied to the
                // canceled token would itself be canceled and never run.
                ScanFolderCanceled();
            }, System.Threading.CancellationToken.None, TaskContinuationOptions.OnlyOnCanceled, UiContext.GetTaskScheduler());
            scanTask.ContinueWith((parent) =>
            {
                ScanFolderFaulted(parent.Exception);
            }, parameters.Ct, TaskContinuationOptions.OnlyOnFaulted, UiContext.GetTaskScheduler());
            scanTask.ContinueWith((parent) =>
            {
                // Result is read only after the task ran to completion, so it does not throw here.
                ScanFolderComplete(parent.Result);
            }, parameters.Ct, TaskContinuationOptions.OnlyOnRanToCompletion, UiContext.GetTaskScheduler());
        }
    
        private void ScanFolderComplete(List<DatabaseFile> dbList)
        {
            // Close permission is granted before Close in each of the three outcome handlers.
            waitingWindow.SetAllowClose(true);
            waitingWindow.Close();
            // An empty result, such as a folder with no matching files, shows an information
            // message and adds nothing.
            if (dbList.Count > 0)
            {
                foreach (DatabaseFile db in dbList)
                    browserState.GetFiles().Add(db);
            }
            else
                MessageBox.Show(StringTable.GetString(-24639311), AppUtilities.AppTitle, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void ScanFolderFaulted(System.Exception aggregateException)
        {
            if (waitingWindow != null)
            {
                waitingWindow.SetAllowClose(true);
                waitingWindow.Close();
            }
            // The argument is the task's AggregateException, which wraps the error raised inside
            // the scan.
            AppUtilities.LogException(aggregateException);
        }

        private void ScanFolderCanceled()
        {
            waitingWindow.SetAllowClose(true);
            waitingWindow.Close();
        }

        private void OnSubFolderScan(object sender, RoutedEventArgs e)
        {
            CommonOpenFileDialog folderDialog = new CommonOpenFileDialog();
            folderDialog.IsFolderPicker = true;
            if (folderDialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                string folder = folderDialog.FileName;

                CancellationTokenSource cancelTokenSource = new CancellationTokenSource();
                waitingWindow = new ProgressWindow(StringTable.GetString(-24639344), cancelTokenSource);
                waitingWindow.Show();

                // Same as OnOpenFolder except that the scan recurses into subdirectories.
                RunSearch(cancelTokenSource.Token, folder, true);

            }
        }

        private void OnExportCSVs(object sender, RoutedEventArgs e)
        {
            try
            {
            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            // The suggested name is a fixed prefix followed by the current time, formatted with a
            // pattern from the string table.
            dlg.FileName = StringTable.GetString(-24639238) + DateTime.Now.ToString(StringTable.GetString(-24639251));
            dlg.DefaultExt = ".zip"; // Default file extension
            dlg.Filter = StringTable.GetString(-24638712);

            // Show save file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                // ToList hands the export a separate list of every loaded database; any failure in
                // the dialog or the export is logged by the catch below.
                AppUtilities.ExportSchemaToJson(browserState.GetFiles().ToList(), dlg.FileName);
                MessageBox.Show(StringTable.GetString(-24638682), AppUtilities.AppTitle, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            }
            catch (Exception exc)
            {
                AppUtilities.LogExceptionWithMessage(StringTable.GetString(-24638655), exc);
            }
        }

        private void OnExit(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void OnCheckForUpdates(object sender, RoutedEventArgs e)
        {
            AppUtilities.CheckForUpdates(false);
        }

        #endregion

        #region Event Handlers - SQL Executor buttons

        private void OnExecSQL(object sender, RoutedEventArgs e)
        {
            // The SQL button reuses RefreshActiveTab, so it re-runs the selected tab's current
            // Sql.
            RefreshActiveTab();
        }

        #endregion

        #region Event Handlers - Treeview item right-click menus

        private void OnTreeviewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Cleared first so that a node that is neither a database nor a table gets no menu.
            this.treeView.ContextMenu = null;

            if (this.treeView.SelectedItem is DatabaseFile)
                this.treeView.ContextMenu = this.treeView.Resources["ViewerClip"] as ContextMenu;
            else if (this.treeView.SelectedItem is TableInfo)
                this.treeView.ContextMenu = this.treeView.Resources["TableClip"] as ContextMenu;
        }

        private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem treeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);

            if (treeViewItem != null)
            {
                // Focusing a TreeViewItem selects it, which fires OnTreeviewSelectedItemChanged
                // and attaches the matching context menu before it opens; marking the event
                // handled stops further processing.
                treeViewItem.Focus();
                e.Handled = true;
            }
        }
        
        #endregion  

        #region Event Handlers - Right-click a tree node to open it in a new tab

        private void OnMenuOpen(object sender, RoutedEventArgs e)
        {
            TabItem tab;

            // Reads the selected node as a table; any other node type gives null.
            TableInfo table = this.treeView.SelectedItem as TableInfo;

            // The counter rises before the query runs, so a failed query still uses up a number:
            // with the index at 3 it becomes 4, no tab appears, and the next tab is numbered 5.
            int tabCount = this.browserState.GetIndex();
            this.browserState.SetIndex(tabCount + 1);
            string sqlText = DatabaseLoader.DescribeTable(table);
            // The query runs synchronously on the UI thread before the tab is built, so a failure
            // here is logged and leaves no tab.
            DataTable dataTable;
            try
            {
                dataTable = DatabaseLoader.RunQuery(table.Schema.GetConnection(), sqlText);
            }
            catch (Exception exc)
            {
                AppUtilities.LogException(exc);
                return;
            }
            QueryResultModel model = new QueryResultModel()
            {
                Sql = sqlText,
                Data = dataTable.DefaultView,
                Images = ImageLoader.LoadImages(dataTable),
                Schema = table.Schema
            };
            tab = new TabItem();
            // The header is numbered with the just-raised index and given the tab; OnCloseTab
            // removes the tab that its event reports.
            ClosableTabHeader tabHeader = new ClosableTabHeader(string.Format(StringTable.GetString(-24639022), this.browserState.GetIndex()), tab);
            tabHeader.AddClickHandler(new ClosableTabHeader.ClickEventHandler(OnCloseTab));
            tab.Header = tabHeader;

            tab.Content = new BinaryDataView(model);
            this.tabControl.Items.Add(tab);
            // Selecting the new tab makes it the one RefreshActiveTab and OnExecSQL act on.
            this.tabControl.SelectedItem = tab;
        }

        private void OnMenuPopup(object sender, RoutedEventArgs e)
        {
            DatabaseFile database = this.treeView.SelectedItem as DatabaseFile;

            int tabCount = this.browserState.GetIndex();
            this.browserState.SetIndex(tabCount + 1);

            // This tab starts with only a schema: Sql and Data are null, so RowCount reads "0
            // records" until Data is set.
            QueryResultModel model = new QueryResultModel()
            {
                Schema = database.Schema
            };

            TabItem tab = new TabItem();
            ClosableTabHeader tabHeader = new ClosableTabHeader(string.Format(StringTable.GetString(-24639022), this.browserState.GetIndex()), tab);
            tabHeader.AddClickHandler(new ClosableTabHeader.ClickEventHandler(OnCloseTab));
            tab.Header = tabHeader;

            tab.Content = new BinaryDataView(model);
            this.tabControl.Items.Add(tab);
            this.tabControl.SelectedItem = tab;
        }

        #endregion

        private void OnAbout(object sender, RoutedEventArgs e)
        {
            AboutWindow aw = new AboutWindow();
            // Show is modeless, so each click opens another About window while the main window
            // stays usable.
            aw.Show();
        }

        private void OnLabelClick(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start(StringTable.GetString(-24639280));
        }
    }
}
