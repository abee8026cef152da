/*
 * Window parented to Revit whose translucent background is taken from Revit's background color.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using HelixToolkit.Wpf.SharpDX;
using NordeZa.InterfaceTools;
using System.Windows;
using System.Windows.Media;

namespace RevitWPFConnector.IntermediateModel.UI.Windows
{
    /// <summary>
    /// Логика взаимодействия для TransparentWindow.xaml
    /// </summary>
    public partial class TransparentWindow : Window
    {
        public TransparentWindow(UIApplication uiapp)
        {
            InitializeComponent();
            WindowTools.WindowProvider?.SetRevitAsFather(this, uiapp);
            SetWindowColor(uiapp);
        }

        private void SetWindowColor(UIApplication a)
        {
            // Each channel of Revit's background color is darkened by 5 and clamped at 0, so 255
            // becomes 250 and 3 becomes 0. Alpha 165 out of 255 makes the window about 65% opaque.
            int colorView = 5;
            int rr = a.Application.BackgroundColor.Red - colorView;
            if (rr < 0) rr = 0;
            int gg = a.Application.BackgroundColor.Green - colorView;
            if (gg < 0) gg = 0;
            int bb = a.Application.BackgroundColor.Blue - colorView;
            if (bb < 0) bb = 0;

            Background = new SolidColorBrush(new System.Windows.Media.Color
            {
                R = (byte)rr,
                G = (byte)gg,
                B = (byte)bb,
                A = 165
            });
        }
    }
}
