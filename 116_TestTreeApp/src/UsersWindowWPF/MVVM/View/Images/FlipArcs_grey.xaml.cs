using System.Windows.Controls;

namespace TestTreeApp.UsersWindowWPF.MVVM.View.Images;

/// <summary>
///     Логика взаимодействия для FlipArcs_grey.xaml
/// </summary>
public partial class FlipArcs_grey : UserControl
{
    /// <summary>
    /// Grey variant of the flip-arcs icon; the geometry matches FlipArcs, only the stroke colour
    /// differs.
    /// </summary>
    public FlipArcs_grey()
    {
        InitializeComponent();
    }
}
