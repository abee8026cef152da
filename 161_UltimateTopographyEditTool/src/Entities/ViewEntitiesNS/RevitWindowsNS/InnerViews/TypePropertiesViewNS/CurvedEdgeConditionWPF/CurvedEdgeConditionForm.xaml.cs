/*
 * A modal dialog that asks whether a curved edge condition should conform to the curve or project
 * to the side, using the integer codes 1 and 2. The caller passes the current code in. On OK, the
 * caller reads the choice back from Tag with DialogResult true, while Cancel leaves Tag unset and
 * returns false.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS.CurvedEdgeConditionWPF
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    /// <summary>
    /// Interaction logic for CurvedEdgeConditionForm.xaml
    /// </summary>
    public partial class CurvedEdgeConditionForm : Window
    {
        public CurvedEdgeConditionForm
        (int edgeCondition)
        {
            InitializeComponent();
            
            // Only code 1 selects conform; any other value, such as 0 or 2, starts with project to
            // side checked.
            int edgeCondition1 = 1;
            if (edgeCondition == edgeCondition1)
            {
                rbConformToCurve.IsChecked = true;
            }
            else
            {
                rbProjectToSide.IsChecked = true;
            }

            Icon = IoCContainer.ResolveMain<IMultiLangManager>().GetIconImageSource();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Uri conformIconUri = new Uri($"{Assembly.GetExecutingAssembly().GetName()}", UriKind.RelativeOrAbsolute);
            Uri projectIconUri = new Uri($"{Assembly.GetExecutingAssembly().GetName()}", UriKind.RelativeOrAbsolute);
            BitmapFrame conformIcon = BitmapFrame.Create(conformIconUri);
            BitmapFrame projectIcon = BitmapFrame.Create(projectIconUri);
            itemImageConform.Source = conformIcon;
            itemImageProject.Source = projectIcon;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult is only valid when the window was opened with ShowDialog; WPF
            // throws otherwise.
            DialogResult = true;
            // A null IsChecked counts as unchecked, so anything but a checked conform button is
            // returned as 2.
            if ((rbConformToCurve.IsChecked.GetValueOrDefault()))
            {
                this.Tag = 1;
            }
            else
            {
                Tag = 2;
            }

            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("");
        }
    }
}
