/*
 * Code-behind whose constructor only loads the SelectAssemblyModePanel XAML markup.
 */
namespace LineScatterIoC.Entities.RevitWindowNS.MVVM.UserControls.Panels.SelectAssemblyMode
{
    /// <inheritdoc />
    public partial class SelectAssemblyModePanel
    {
        public SelectAssemblyModePanel()
        {
            InitializeComponent();
        }
    }
}
