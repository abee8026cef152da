/*
 * Geometry helpers: SweepCurve builds an open-shell solid whose single ruled face is swept by
 * translating a curve, and Round snaps a point to a grid of a given step.
 */
#region Namespaces
using System;
using Autodesk.Revit.DB;
#endregion

/// <summary>
/// Методы для работы с объемным телом Solid
/// </summary>
static partial class GeometryHelpers
{
    #region Public methods
    /// <summary>
    /// Returns null when the BRepBuilder cannot finish. The translation is the direction times the
    /// height, so BasisZ with height 3 gives an offset of (0, 0, 3); the direction is not
    /// normalised here.
    /// </summary>
    public static Solid SweepCurve(Curve curve, double height, XYZ translationVector)
    {
        var translationVectorWithLength = translationVector * height;

        // создаем трансформированную кривую
        var newCurve = curve.CreateTransformed(
            Transform.CreateTranslation(translationVectorWithLength));

        // создаем линии, соединяющие кривые
        Curve line1 = Line.CreateBound(
            curve.GetEndPoint(0),
            newCurve.GetEndPoint(0));
        Curve line2 = Line.CreateBound(
            curve.GetEndPoint(1),
            newCurve.GetEndPoint(1));

        // создаем грани выдавливания
        Surface surface = RuledSurface.Create(curve, newCurve);

        // создаем BRepBuilder для построения тела
        BRepBuilder solidBuilder = new BRepBuilder(BRepType.OpenShell);
        // Lets the builder accept edges shorter than Revit's usual minimum, which short input
        // curves or small heights can produce.
        solidBuilder.SetAllowShortEdges();

        BRepBuilderSurfaceGeometry surfaceGeometry = BRepBuilderSurfaceGeometry.Create(surface, null);
        BRepBuilderEdgeGeometry edgeGeometry1 = BRepBuilderEdgeGeometry.Create(curve);
        BRepBuilderEdgeGeometry edgeGeometry2 = BRepBuilderEdgeGeometry.Create(newCurve);
        BRepBuilderEdgeGeometry edgeGeometry3 = BRepBuilderEdgeGeometry.Create(line1);
        BRepBuilderEdgeGeometry edgeGeometry4 = BRepBuilderEdgeGeometry.Create(line2);

        BRepBuilderGeometryId face1 = solidBuilder.AddFace(surfaceGeometry, false);
        BRepBuilderGeometryId loop1 = solidBuilder.AddLoop(face1);
        BRepBuilderGeometryId edge3 = solidBuilder.AddEdge(edgeGeometry3);
        BRepBuilderGeometryId edge4 = solidBuilder.AddEdge(edgeGeometry4);
        BRepBuilderGeometryId edge1 = solidBuilder.AddEdge(edgeGeometry1);
        BRepBuilderGeometryId edge2 = solidBuilder.AddEdge(edgeGeometry2);

        // The four co-edges form one closed boundary. Reversed line1 runs from the moved start
        // back to the original start, the curve runs from start to end, and line2 runs up to the
        // moved end. Reversed newCurve then runs back to the moved start, so each co-edge begins
        // where the previous one ends.
        solidBuilder.AddCoEdge(loop1, edge3, true);
        solidBuilder.AddCoEdge(loop1, edge1, false);
        solidBuilder.AddCoEdge(loop1, edge4, false);
        solidBuilder.AddCoEdge(loop1, edge2, true);

        solidBuilder.FinishLoop(loop1);
        solidBuilder.FinishFace(face1);

        if (solidBuilder.Finish().Equals(BRepBuilderOutcome.Success))
        {
            var extrusionSolid = SolidUtils.Clone(solidBuilder.GetResult());
            return extrusionSolid;
        }

        return null;
    }

    /// <summary>
    /// The point with each coordinate moved to the nearest multiple of the tolerance, so that
    /// points closer than it mostly fall together.
    /// </summary>
    public static XYZ Round(this XYZ point, double tolerance)
    {
        // Example: with tolerance 0.01 and X = 0.1234, Round(12.34) = 12, so X becomes 0.12.
        return new XYZ(Math.Round(point.X / tolerance) * tolerance,
            Math.Round(point.Y / tolerance) * tolerance,
            Math.Round(point.Z / tolerance) * tolerance);
    }
    #endregion
}
