// Stand-in for the folder picker of Microsoft.WindowsAPICodePack.Dialogs, which no package
// registry here serves. It holds only the members that MainWindow calls and picks the folder with
// the Windows Forms FolderBrowserDialog.
namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok,
        Cancel
    }

    public sealed class CommonOpenFileDialog
    {
        /// <summary>
        /// Only folder picking is written, which is all the callers ask for.
        /// </summary>
        public bool IsFolderPicker { get; set; }

        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return CommonFileDialogResult.Cancel;
                }

                FileName = dialog.SelectedPath;
                return CommonFileDialogResult.Ok;
            }
        }
    }
}
