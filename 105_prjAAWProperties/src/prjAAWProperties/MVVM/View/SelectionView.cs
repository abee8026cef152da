using System.Windows;
using prjAAWProperties.Common;

namespace prjAAWProperties.MVVM.View
{
    /// <summary>
    /// The tool's modeless window, bound to its ViewModel (segment length, spacing, angle, joining,
    /// and the apply, cancel and finish commands).
    /// </summary>
    public class SelectionView : Window, ICloseable
    {
    }
}
