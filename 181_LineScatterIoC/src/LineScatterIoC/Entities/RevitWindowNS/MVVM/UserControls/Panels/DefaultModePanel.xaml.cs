namespace LineScatterIoC.Entities.RevitWindowNS.MVVM.UserControls.Panels
{
    /// <inheritdoc />
    public partial class DefaultModePanel
    {
        /// <summary>
        /// Holds an empty grid.
        /// </summary>
        public DefaultModePanel()
        {
            InitializeComponent();
        }
    }
}
