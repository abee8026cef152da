/*
 * Exposes this window as an ICloseable, whose explicit Close forwards to the class's own public
 * Close from its XAML base.
 */
using System.Windows;
using ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.ViewModel;

namespace ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.View
{
    /// <summary>
    /// View
    /// </summary>
    public partial class ModelessView : ICloseable
    {
        #region Methods

        void ICloseable.Close()
        {
            this.Close();
        }

        #endregion
    }
}
