/*
 * Stores a UIDocument and a model point for a RevitWPFConnectorShape, and its constructor only
 * keeps both.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitWPFConnector.Model.Common;
using System.Windows.Media.Media3D;
using SharpDX;


namespace RevitWPFConnector.Model.Shapes;

public class GizmoArrowsPoint : RevitWPFConnectorShape
{
    private UIDocument _uidoc;

    private XYZ _point = XYZ.Zero;


    public GizmoArrowsPoint(UIDocument uidoc, XYZ point)
    {
        _uidoc = uidoc;
        _point = point;
    }
}
