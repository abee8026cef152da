using System.Collections.Generic;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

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
    FormDropper formWindowForSketchMode;
    View activeView;
}
