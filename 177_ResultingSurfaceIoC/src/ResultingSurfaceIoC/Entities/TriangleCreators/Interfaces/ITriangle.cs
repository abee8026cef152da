using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using RTree;
using Rectangle = RTree.Rectangle;

namespace ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces
{
    /// <summary>
    /// A triangle of a surface: its corners, borders and box, the element it comes from, its kind, and the lines where
    /// other triangles cut it, with the work of cutting and triangulating it again.
    /// </summary>
    internal interface ITriangle : IDisposable
    {
        uint Id { get; }
        void SetId(uint x);
        int Hash { get; }
        TriType Type { get; set; }
        ExcavationType ExcavationType { get; set; }
        ElementId HostElementId { get; set; }
        ElementId CapHostId { get; set; }
        Document Document { get; set; }
        bool DoLogging { get; set; }
        bool DoPreliminaryTriangulation { get; set; }

        List<EnvPoint> Points { get; }
        void Initialize(List<EnvPoint> x);
        EnvPoint? Center { get; }
        double Area { get; }
        Rectangle Rectangle { get; }
        IList<IRevitLine> Borders { get; }
        IRevitLine BottomLine { get; }
        IList<IRevitLine> PlaneBorders { get; }
        EnvTransform Transform { get; }
        void SetTransform(EnvTransform? x);
        EnvTransform TransformInversed { get; }
        bool IsValid();
        /// <summary>Whether the three points lie on one line (no area).</summary>
        bool IsCollinear();
        bool IsFlagged();
        bool IsPared { get; }
        bool IsRevitNormalOrtho();
        ITriangle Clone();
        ITriangle? CreateTransformed(EnvTransform x);
        ITriangle Offset(double offsetLength);
        ITriangle Scale(double factor);
        ITriangle SubstituteNearestPoint(EnvPoint refPoint);
        void SubstitutePoint(EnvPoint pointPrev, EnvPoint pointNew);

        List<IRevitLine> IntersectionLines { get; set; }
        IList<IRevitLine>? FinItersectionLines { get; }
        void AddLine(IRevitLine line, int level);
        void AddIntersectionLines(IList<EnvPoint> points);
        void ClearIntersectionLines();
        EnvPoint? Intersect(IRevitLine x);
        List<EnvPoint> GetIntersectionPoints(ITriangle y);
        IList<EnvPoint> IntersectWithVerticalBorder(IVerticalBorder border);
        void InitAlreadyIntersectedDictionary();
        void AddToAlreadyIntersectedDictionary(ITriangle y);
        bool CheckIsAlreadyIntersected(ITriangle y);
        void DisposeAlreadyIntersectedDictionary();

        bool IsPointInsideTriangle(EnvPoint toCheck);
        bool IsPointInsideTriangleOrOnBorder(EnvPoint toCheck);
        IList<EnvPoint> GetCheckPoints();
        IList<EnvPoint>? GetTriangulationPoints();
        void SetTriangulationPoints(IList<EnvPoint> points);
        double GetFinDelaunayTolerance();
        double GetBaseDelaunayTolerance();
        IList<ITriangle> RunTriangulation(TriangulationMode mode);
        IList<ITriangle> RunConstrainedTriangulation(TriangulationMode triangulationMode);
        IList<ITriangle> ReshapeTriangleByPoint(EnvPoint toAdd);
        IList<ITriangle> ReshapeByPoints(IList<EnvPoint> togglePoints);
        IList<ITriangle> GetTriangles(RTree<IRevitLine> lines);
    }
}
