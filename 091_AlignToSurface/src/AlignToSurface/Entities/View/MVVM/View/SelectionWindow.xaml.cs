/*
 * Code-behind for a selection window that sets a shared ViewStatus flag while it is open. When it
 * closes, it clears the flag, records a Close status unless the current state is already Ok, and
 * then sends an Esc keypress.
 */
namespace AlignToSurface.Entities.View.MVVM.View
{
    using System.Windows;
    using Common;
    using IoC;
    using static EnvironmentTextBox.EnvTextBox;

    public partial class SelectionWindow : ICloseable
    {
        private readonly ICurrentState _currentState;

        public SelectionWindow(ICurrentState currentState)
        {
            this.Icon = IoCContainer.MainResolve<IMultiLangManager>().GetIcon();
            var empty = UnitTypeProperty;
            this._currentState = currentState;
            ViewStatus.IsWindowActive = true;
            this.InitializeComponent();
        }

        private void SelectionWindow_OnClosed(object sender, System.EventArgs e)
        {
            ViewStatus.IsWindowActive = false;
            if(!this._currentState.Status.Equals(Status.Ok))
            {
                this._currentState.Status = Status.Close;
            }
            Tools.PressKey.Esc();
        }

        /// <summary>
        /// Explicit ICloseable member, so code holding only the interface can close the window
        /// through Window.Close.
        /// </summary>
        void ICloseable.Close()
        {
            this.Close();
        }
    }
}
