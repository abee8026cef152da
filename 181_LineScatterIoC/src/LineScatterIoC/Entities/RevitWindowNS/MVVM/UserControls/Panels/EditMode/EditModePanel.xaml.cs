namespace LineScatterIoC.Entities.RevitWindowNS.MVVM.UserControls.Panels.EditMode
{
    /// <inheritdoc />
    /// <summary>
    ///     Предоставляет показать возможности редактирования части линии.
    /// </summary>
    public partial class EditModePanel
    {
        /// <summary>
        /// Holds an empty grid in its markup.
        /// </summary>
        public EditModePanel()
        {
            InitializeComponent();
        }
    }
}
