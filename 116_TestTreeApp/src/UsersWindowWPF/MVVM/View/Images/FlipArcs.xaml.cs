using System.Windows.Controls;

namespace TestTreeApp.UsersWindowWPF.MVVM.View.Images;

/// <summary>
///     Логика взаимодействия для FlipArcs.xaml
/// </summary>
public partial class FlipArcs : UserControl
{
    /// <summary>
    /// Icon for the flip-arcs button, drawing one arc above and one below the midline.
    /// </summary>
    public FlipArcs()
    {
        InitializeComponent();
    }
}
