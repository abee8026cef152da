/*
 * A shape that stores a UI document and a model point, which stays at the origin until the
 * constructor replaces it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using RevitWPFConnector.Model.Common;

namespace RevitWPFConnector.Model.Shapes
{
    public class GizmoArrowsPoint : RevitWPFConnectorShape
    {
        private UIDocument m_uidoc;

        private XYZ m_point = XYZ.Zero;

        public GizmoArrowsPoint(UIDocument uidoc, XYZ point)
        {
            m_uidoc = uidoc;
            m_point = point;
        }
    }
}
