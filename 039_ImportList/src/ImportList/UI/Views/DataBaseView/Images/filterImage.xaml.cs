/*
 * Code-behind for an image user control that only runs InitializeComponent to load its XAML
 * content. It has no other logic.
 */
namespace ImportList.UI.Views.DataBaseView.Images;

using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for filterImage.xaml
/// </summary>
public partial class filterImage : UserControl
{
    #region Public Constructors

    public filterImage()
    {
        this.InitializeComponent();
    }
    #endregion

}
