namespace AssemblyContentParameterSettings.AssemblyContentParameterWPF
{
    using System.Windows;
    using Microsoft.Win32;

    /// <summary>
    /// Asks where the new annotation family is saved; the chosen path comes back in Tag
    /// (empty when cancelled) and the dialog result tells whether one was chosen.
    /// </summary>
    public class SaveFileSimplyfiedDialog : Window
    {
        public SaveFileSimplyfiedDialog()
        {
            this.Width = 0;
            this.Height = 0;
            this.WindowStyle = WindowStyle.None;
            this.ShowInTaskbar = false;
            this.Tag = string.Empty;
            this.Loaded += this.SaveFileSimplyfiedDialog_Loaded;
        }

        private void SaveFileSimplyfiedDialog_Loaded(object sender, RoutedEventArgs e)
        {
            var fileDialog = new SaveFileDialog
            {
                DefaultExt = ".rfa",
                Filter = "Family (*.rfa)|*.rfa",
                OverwritePrompt = true
            };
            bool isChosen = fileDialog.ShowDialog(this.Owner ?? this) == true;
            this.Tag = isChosen ? fileDialog.FileName : string.Empty;
            this.DialogResult = isChosen;
        }
    }
}
