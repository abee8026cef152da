using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// The zoom state of one open view, as ViewInfoRegistry stored it: its corners, their diagonal and
/// the view direction, so a later hover can tell whether the view was zoomed or turned.
/// </summary>
internal class ViewInfo
{
    public UIView UIView;
    public View View;
    public IList<XYZ> ViewCorners = new List<XYZ>();
    public double CornerDistance;
    public XYZ ViewDirection;

    public ElementId ViewId => UIView?.ViewId;

    public View3D View3D => View as View3D;
}
