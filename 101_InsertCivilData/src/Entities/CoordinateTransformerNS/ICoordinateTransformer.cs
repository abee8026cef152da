/*
 * Converts a Revit model point into a screen point on the floor plans of the given UI document.
 */
using System.Drawing;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace InsertCivilData.Entities.CoordinateTransformerNS
{
    internal interface ICoordinateTransformer
    {
        System.Drawing.Point FromRevitToScreenOnFloorPlans(UIDocument uiDoc, XYZ revitPoint);
    }
}
