using System.Windows.Controls;

namespace TestTreeApp.UsersWindowWPF.MVVM.View.Images;

/// <summary>
///     Логика взаимодействия для EditConnection_grey.xaml
/// </summary>
public partial class EditConnection_grey : UserControl
{
    /// <summary>
    /// Grey variant of the edit-connection icon; the shapes are fixed in the XAML, so no state is
    /// kept here.
    /// </summary>
    public EditConnection_grey()
    {
        InitializeComponent();
    }
}
