/*
 * Lets the filter window be closed through ICloseable by forwarding to its own Close.
 */
using ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.View;

namespace ResultingSurfaceIoC.Entities.RevitWindowNS.FilterWindowNS.MVVM.View
{
    public partial class FilterWindowView : ICloseable
    {
        void ICloseable.Close()
        {
            Close();
        }
    }
}
