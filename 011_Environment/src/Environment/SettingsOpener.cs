/*
 * Opens the settings form as a modal dialog, so Run returns only after the user closes it.
 */
using System.Windows.Forms;

namespace Environment
{
    public class SettingsOpener
    {
        public SettingsOpener() { }
        public static void Run()
        {
            frmSettings settingsForm = new frmSettings();
            settingsForm.ShowDialog();                
        }
    }       
}
