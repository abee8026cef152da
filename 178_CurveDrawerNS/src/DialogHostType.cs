using System.Windows.Controls;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Creates the panel of options that goes with a drawing mode (DialogHost).
/// </summary>
internal interface DialogHostType
{
    UserControl CreateControl(object mode);
}
