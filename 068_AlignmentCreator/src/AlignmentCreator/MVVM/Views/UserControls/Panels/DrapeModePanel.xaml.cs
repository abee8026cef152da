using System.Windows.Controls;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels;
/// <summary>
/// Interaction logic for DrapeModePanel.xaml
/// </summary>
public partial class DrapeModePanel : UserControl
{
    /// <summary>
    /// Has no logic of its own; only the XAML is loaded.
    /// </summary>
    public DrapeModePanel()
    {
        InitializeComponent();
    }
}
