/*
 * Modal WPF dialog for picking one of two curved edge conditions. The constructor turns an int
 * code into a radio button choice and loads the window icon through the language manager. On load,
 * both option images are read from this assembly's embedded resources. OK returns the choice as 1
 * or 2 in Tag and sets DialogResult to true; Cancel sets it to false.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Diagnostics;
using System.Reflection;

using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Media;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS.CurvedEdgeConditionWPF
{
    /// <summary>
    /// Interaction logic for CurvedEdgeConditionForm.xaml
    /// </summary>
    public partial class CurvedEdgeConditionForm : Window
    {
        public CurvedEdgeConditionForm(int edgeCondition)
        {
            InitializeComponent();

            // Only 1 preselects conform-to-curve; every other value, for example 2 or 0,
            // preselects project-to-side.
            switch (edgeCondition)
            {
                case 1:
                    rbConformToCurve.IsChecked = true;
                    break;

                default:
                    rbProjectToSide.IsChecked = true;
                    break;
            };

            this.Icon = IoCContainer.ResolveMain<Entities.CommonToolsNS.MultilangManagerNS.IMultiLangManager>().GetIconImageSource();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Builds a relative pack URI from the executing assembly's name, so the image resolves
            // inside this assembly whatever it is called at run time.
            string conform = $"/{Assembly.GetExecutingAssembly().GetName().Name};" +
                $"component/Images/InnerViewImages/TypeProperties/ConformToCurveIcon.png";
            Uri conformUri = new Uri(conform, UriKind.RelativeOrAbsolute);
            ImageSource conformIIS = BitmapFrame.Create(conformUri);
            this.itemImageConform.Source = conformIIS;

            string project = $"/{Assembly.GetExecutingAssembly().GetName().Name};" +
                $"component/Images/InnerViewImages/TypeProperties/ProjectSideIcon.png";
            Uri projectUri = new Uri(project, UriKind.RelativeOrAbsolute);
            ImageSource projectIIS = BitmapFrame.Create(projectUri);
            this.itemImageProject.Source = projectIIS;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;

            if (rbConformToCurve.IsChecked == true)
            {
                // The same codes the constructor accepts, so passing Tag back in reopens the
                // dialog with the same choice.
                this.Tag = 1;
            }
            else
            {
                this.Tag = 2;
            };

            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            // UseShellExecute lets the operating system open the URL in its default handler
            // instead of treating it as a program to run.
            Process.Start(new ProcessStartInfo("https://help.example/UltimateTopographyEditTool/FORHELP/") { UseShellExecute = true });
        }
    }
}
