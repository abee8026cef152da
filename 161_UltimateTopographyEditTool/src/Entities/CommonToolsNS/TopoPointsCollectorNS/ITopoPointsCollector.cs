/*
 * A collection of ITopoPoint objects tied to a topo element: Init takes the UIApplication, and
 * SetElement takes the element, with createPoints defaulting to true. Lookups find points by XYZ,
 * with or without elevation, on lines, in an RTree rectangle or inside a curve area. CanBeAdded
 * checks a point, an XYZ or a HighlightedCurve. Other members add, remove, reset, rebase, save and
 * update points.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeEdgeCollectorNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS
{
    /// <summary>
    /// Collects and stores topo points. Allows to search and add points.
    /// </summary>
    internal interface ITopoPointsCollector
    {
        void Init(UIApplication uiApp);

        void SetElement(ITopoElement topoElement, bool createPoints = true);

        void Add(IList<ITopoPoint> points);

        void Remove(IList<ITopoPoint> points);

        ITopoPoint GetTopoPointByPoint(XYZ point);

        IList<ITopoPoint> GetAllPoints();

        IList<ITopoPoint> GetPointsOnLineSet(IList<Line> lines);

        bool CanBeAdded(ITopoPoint topoPoint);

        bool CanBeAdded(XYZ point);

        bool CanBeAdded(HighlightedCurve highlightedCurve);

        ITopoPoint GetTopoPointByPointFlat(XYZ point);

        /// <summary>
        /// Takes an RTree.Rectangle, the same type that ITopoPoint exposes as its Rectangle
        /// property.
        /// </summary>
        IList<ITopoPoint> GetTopoPointsInsideRectangleForgetElevation(RTree.Rectangle rectangle);

        void ResetFromDocument();

        IList<ITopoPoint> GetTopoPointsInsideArea(IList<Curve> curves);

        void RemoveAll();

        void DeleteAllCurrentPoints();

        IList<XYZ> GetInitialPoints();

        void RebasePoints(IList<XYZ> points);

        void SavePointsToStorage();

        void RemoveAllTemporaryPoints();

        void UpdatePoints();
    }
}
