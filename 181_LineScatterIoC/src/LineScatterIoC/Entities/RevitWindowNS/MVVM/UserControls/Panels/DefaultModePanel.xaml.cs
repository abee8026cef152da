namespace LineScatterIoC.Entities.RevitWindowNS.MVVM.UserControls.Panels
{
    /// <inheritdoc />
    public partial class DefaultModePanel
    {
        /// <summary>
        /// Holds the Create new button (the view model's CreateNewCommand) in its grid.
        /// </summary>
        public DefaultModePanel()
        {
            InitializeComponent();
        }
    }
}
