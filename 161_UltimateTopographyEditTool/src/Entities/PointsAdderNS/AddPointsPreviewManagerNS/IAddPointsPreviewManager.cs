/*
 * Declares preview handling for point placement, set up by Init from a UIDocument. CreatePreview
 * accepts either a model XYZ or a screen Point, and the alias resolves the clash between
 * System.Drawing.Point and Revit's Point class.
 */
using System.Drawing;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Point = System.Drawing.Point;

namespace UltimateTopographyEditTool.Entities.PointsAdderNS.AddPointsPreviewManagerNS
{
    interface IAddPointsPreviewManager
    {
        void Init(UIDocument uiDoc);
        void CreatePreview(XYZ position);
        void CreatePreview(Point position);
        void Clear();
        ElementId GetCurrentId();
        XYZ GetLastPoint();
    }
}
