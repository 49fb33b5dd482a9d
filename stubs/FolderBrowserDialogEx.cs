// Stand-in for the outside folder dialog with an edit box that DataLoggerPage2 uses; no served
// package holds it. Only the members the configurator calls; it hands on to the framework's
// FolderBrowserDialog, which has no edit box, so ShowEditBox and ShowFullPathInEditBox are kept
// but have no effect.
namespace System.Windows.Forms
{
    public class FolderBrowserDialogEx
    {
        public string Description { get; set; }

        public bool ShowEditBox { get; set; }

        public bool ShowFullPathInEditBox { get; set; }

        public string SelectedPath { get; set; }

        public DialogResult ShowDialog()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = Description;
                dialog.SelectedPath = SelectedPath;
                DialogResult result = dialog.ShowDialog();
                SelectedPath = dialog.SelectedPath;
                return result;
            }
        }
    }
}
