/*
 * Code-behind for an image user control that only loads its XAML content in the constructor. It
 * holds no state or logic.
 */
namespace ImportList.UI.Views.DataBaseView.Images;

using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for filterDisabledImage.xaml
/// </summary>
public partial class filterDisabledImage : UserControl
{
    #region Public Constructors

    public filterDisabledImage()
    {
        this.InitializeComponent();
    }
    #endregion

}
