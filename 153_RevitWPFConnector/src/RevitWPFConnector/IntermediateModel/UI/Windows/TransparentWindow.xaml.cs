/*
 * A window handed to WindowProvider together with uiapp, whose background is a translucent,
 * slightly darker copy of Revit's background colour.
 */
using NordeZa.InterfaceTools;

using Autodesk.Revit.UI;
using System.Windows.Media;

namespace RevitWPFConnector.IntermediateModel.UI.Windows;

/// <summary>
/// Логика взаимодействия для TransparentWindow.xaml
/// </summary>
public partial class TransparentWindow : System.Windows.Window
{
    public TransparentWindow(UIApplication uiapp)
    {
        InitializeComponent();

        WindowTools.WindowProvider?.SetRevitAsFather(this, uiapp);

        SetWindowColor(uiapp);
    }

    private void SetWindowColor(UIApplication uiapp)
    {
        // Each channel is lowered by 5 and clamped at 0, so 255 becomes 250 and 3 becomes 0; an
        // alpha of 165 out of 255 makes the fill about 65% opaque.
        int delta = 5;

        int red = uiapp.Application.BackgroundColor.Red - delta;
        if (red < 0)
        {
            red = 0;
        }

        int green = uiapp.Application.BackgroundColor.Green - delta;
        if (green < 0)
        {
            green = 0;
        }

        int blue = uiapp.Application.BackgroundColor.Blue - delta;
        if (blue < 0)
        {
            blue = 0;
        }

        Background = new SolidColorBrush(new Color()
        {
            R = (byte)red,
            G = (byte)green,
            B = (byte)blue,
            A = 165
        });
    }
}
