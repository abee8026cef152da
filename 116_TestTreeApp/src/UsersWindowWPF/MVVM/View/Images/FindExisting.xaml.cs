using System.Windows.Controls;

namespace TestTreeApp.UsersWindowWPF.MVVM.View.Images;

/// <summary>
///     Логика взаимодействия для FindExisting.xaml
/// </summary>
public partial class FindExisting : UserControl
{
    /// <summary>
    /// Icon shown inside the find-existing button; it only loads its fixed XAML shapes.
    /// </summary>
    public FindExisting()
    {
        InitializeComponent();
    }
}
