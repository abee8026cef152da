using System;
using System.Windows.Forms;

namespace PlantingFamilyManager.Common
{
    /// <summary>A folder chooser: shows the system's folder dialog and keeps the chosen path.</summary>
    public class FolderPicker
    {
        public string Title { get; set; }

        /// <summary>The folder chosen in the last dialog (null until one is chosen).</summary>
        public string ResultPath { get; private set; }

        /// <summary>
        /// Shows the dialog over the given window; true when a folder was chosen, false when the
        /// dialog was cancelled, null when it could not be shown and throwOnError is not set.
        /// </summary>
        public bool? ShowDialog(IntPtr owner, bool throwOnError)
        {
            try
            {
                using (var dialog = new FolderBrowserDialog { Description = Title })
                {
                    DialogResult result = owner == IntPtr.Zero
                        ? dialog.ShowDialog()
                        : dialog.ShowDialog(new NativeWindowOwner(owner));
                    if (result != DialogResult.OK) return false;
                    ResultPath = dialog.SelectedPath;
                    return true;
                }
            }
            catch (Exception)
            {
                if (throwOnError) throw;
                return null;
            }
        }

        private class NativeWindowOwner : IWin32Window
        {
            public NativeWindowOwner(IntPtr handle) { Handle = handle; }
            public IntPtr Handle { get; }
        }
    }
}
