/*
 * Declares a mapping from a Revit XYZ point in a UIDocument to a System.Drawing screen point.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Drawing;
using Point = System.Drawing.Point;

namespace InsertCivilData.Entities.CoordinateTransformerNS
{
    internal interface ICoordinateTransformer
    {
        Point FromRevitToScreenOnFloorPlans(UIDocument uiDoc, XYZ revitPoint);
    }

}
