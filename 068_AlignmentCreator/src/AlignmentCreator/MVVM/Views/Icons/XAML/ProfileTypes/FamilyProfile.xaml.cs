/*
 * Code-behind for a XAML icon control; its constructor only loads the icon's markup via
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlignmentCreator.MVVM.Views.Icons.XAML.ProfileTypes
{
    /// <summary>
    /// Logique d'interaction pour FamilyProfile.xaml
    /// </summary>
    public partial class FamilyProfile : UserControl
    {
        public FamilyProfile()
        {
            InitializeComponent();
        }
    }
}
