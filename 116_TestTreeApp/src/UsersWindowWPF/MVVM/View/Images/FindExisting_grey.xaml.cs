using System.Windows.Controls;

namespace TestTreeApp.UsersWindowWPF.MVVM.View.Images;

/// <summary>
///     Логика взаимодействия для FindExisting_grey.xaml
/// </summary>
public partial class FindExisting_grey : UserControl
{
    /// <summary>
    /// Grey variant of the find-existing icon; it draws the same shapes as FindExisting in gray.
    /// </summary>
    public FindExisting_grey()
    {
        InitializeComponent();
    }
}
