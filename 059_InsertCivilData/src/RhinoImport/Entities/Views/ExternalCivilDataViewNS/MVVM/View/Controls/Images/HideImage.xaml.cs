/*
 * Code-behind for a XAML image control; its constructor only loads the markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls.Images
{
    /// <summary>
    /// Логика взаимодействия для HideImage.xaml
    /// </summary>
    public partial class HideImage : UserControl
    {
        public HideImage()
        {
            InitializeComponent();
        }
    }
}
