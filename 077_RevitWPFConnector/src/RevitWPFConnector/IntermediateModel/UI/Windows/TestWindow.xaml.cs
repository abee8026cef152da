/*
 * Window with a close button and a list box that receives numbered, timestamped text lines.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using System.Windows;
using RW = Autodesk.Revit;
using System;
using Forms = System.Windows.Forms;
using RevitWPFConnector.Common.Extensions;
using RevitWPFConnector.Common.UITools;
using RevitWPFConnector.IntermediateModel.Model.SceneElements.SceneBoard;

namespace RevitWPFConnector.IntermediateModel.UI.Windows
{
    /// <summary>
    /// Логика взаимодействия для TestWindow.xaml
    /// </summary>
    public partial class TestWindow : Window
    {
        /// <summary>
        /// Counter for the next line number; it starts at 1 and grows by one for each added line.
        /// </summary>
        private int num = 1;

        public TestWindow(UIApplication uiapp)
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public void AddToListBox(string text)
        {
            // Builds, for example, "1) text : <current date-time> : 345". Milliseconds are
            // appended separately because the default date-time string does not include them.
            var line = num.ToString() + ") " + text + " : " + DateTime.Now.ToString() + " : " + DateTime.Now.Millisecond.ToString();
            listBox.Items.Add(line);
            num++;
        }
    }
}
