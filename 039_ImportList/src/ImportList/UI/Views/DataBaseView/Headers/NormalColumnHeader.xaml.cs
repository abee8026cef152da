/*
 * Code-behind for a user control that only loads its XAML content through InitializeComponent. It
 * holds no state and no logic.
 */
namespace ImportList.UI.Views.DataBaseView.Headers;

using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for NormalColumnHeader.xaml
/// </summary>
public partial class NormalColumnHeader : UserControl
{
    #region Public Constructors

    public NormalColumnHeader()
    {
        this.InitializeComponent();
    }
    #endregion

}
