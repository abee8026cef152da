/*
 * Declares a highlightable region. It reports and sets its highlight state, yields ITopoPoint
 * items, and exposes an ElementId through GetDirShapeElemId. It also answers containment and
 * equality checks against an XYZ, an ElementId or a GeometryObject.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS
{
    interface ISubArea
    {
        bool IsHighlighted();
        void Highlight();
        IList<ITopoPoint> GetTopoPoints();
        ElementId GetDirShapeElemId();
        bool IsPointInside(XYZ point);
        bool IsPreviewDirectShapeEqual(ElementId referenceElementId);
        bool AreGeomObjectEqual(GeometryObject geomObject);
    }
}
