namespace LineScatterIoC.Entities.RevitWindowNS.MVVM.UserControls.Panels.EditMode
{
    /// <inheritdoc />
    /// <summary>
    ///     Предоставляет показать возможности редактирования части линии.
    /// </summary>
    public partial class EditModePanel
    {
        /// <summary>
        /// Holds the Edit sketch button (the view model's EditSketchCommand) in its grid.
        /// </summary>
        public EditModePanel()
        {
            InitializeComponent();
        }
    }
}
