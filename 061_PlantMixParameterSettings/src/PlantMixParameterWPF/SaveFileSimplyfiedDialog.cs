using System.IO;
using System.Windows;
using Autodesk.Revit.DB;
using Microsoft.Win32;

namespace PlantMixParameterSettings.PlantMixParameterWPF
{
    /// <summary>
    /// Asks where the new tag family is saved: the chosen path comes back in Tag. No template is
    /// chosen here (SelectedTemplateFileName stays empty), so the family is made from the default
    /// template beside the add-in.
    /// </summary>
    public class SaveFileSimplyfiedDialog : Window
    {
        public SaveFileSimplyfiedDialog(Document doc)
        {
            Tag = string.Empty;
            Loaded += (sender, e) =>
            {
                var dialog = new SaveFileDialog
                {
                    Filter = "Family (*.rfa)|*.rfa",
                    InitialDirectory = string.IsNullOrEmpty(doc.PathName) ? string.Empty : Path.GetDirectoryName(doc.PathName)
                };
                bool chosen = dialog.ShowDialog(this) == true;
                if (chosen)
                    Tag = dialog.FileName;
                DialogResult = chosen;
            };
        }

        public string SelectedTemplateFileName { get; set; }
    }
}
