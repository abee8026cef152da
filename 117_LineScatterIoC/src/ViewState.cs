using System.Collections.Generic;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed partial class ViewState
{
    /// <summary>
    /// Fields start at their defaults and are filled in elsewhere.
    /// </summary>
    public ViewState()
    { }
    
    UIView uiview;
    IList<XYZ> viewCorners;
    ViewOrientation3D orientation;
    System.Windows.Forms.Form formWindowForSketchMode; // FormDropper in no part: the sketch mode's form, which nothing here sets or reads
    View activeView;
}
