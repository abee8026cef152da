/*
 * Sweeps a curve along a direction. The curve and a translated copy bound a ruled surface, and
 * BRepBuilder turns that single face, closed by two straight side lines, into an open-shell Solid,
 * or null when the build fails.
 */
using Autodesk.Revit.DB;

internal static class SolidBuilder
{
    public static Solid ExtrudeCurveToSolid(Curve baseCurve3D,
        double length,
        XYZ extrusionDir)
    {
        // For example, extrusionDir (0,0,1) with length 3 lifts the top curve 3 units; a longer
        // direction vector scales the distance too.
        var topCurve = baseCurve3D.CreateTransformed(Transform.CreateTranslation(extrusionDir * length));
        var curve0 = Line.CreateBound(baseCurve3D.GetEndPoint(0), topCurve.GetEndPoint(0));
        var curve1 = Line.CreateBound(baseCurve3D.GetEndPoint(1), topCurve.GetEndPoint(1));
        var surf = RuledSurface.Create(baseCurve3D, topCurve);

        var brepBuilder = new BRepBuilder(BRepType.OpenShell);
        brepBuilder.SetAllowShortEdges();

        var surfaceGeometry = BRepBuilderSurfaceGeometry.Create(surf, null);
        var edge0Geo = BRepBuilderEdgeGeometry.Create(baseCurve3D);
        var edge1Geo = BRepBuilderEdgeGeometry.Create(topCurve);
        var other0Geo = BRepBuilderEdgeGeometry.Create(curve0);
        var other1Geo = BRepBuilderEdgeGeometry.Create(curve1);

        var surfaceId = brepBuilder.AddFace(surfaceGeometry, false);
        var loop0Id = brepBuilder.AddLoop(surfaceId);

        var id0 = brepBuilder.AddEdge(other0Geo);
        var id1 = brepBuilder.AddEdge(other1Geo);
        var e0 = brepBuilder.AddEdge(edge0Geo);
        var e1 = brepBuilder.AddEdge(edge1Geo);

        // With these reversed flags the loop runs top start, base start, base end, top end and
        // back to top start, so the four edges close.
        brepBuilder.AddCoEdge(loop0Id, id0, true);
        brepBuilder.AddCoEdge(loop0Id, e0, false);
        brepBuilder.AddCoEdge(loop0Id, id1, false);
        brepBuilder.AddCoEdge(loop0Id, e1, true);

        brepBuilder.FinishLoop(loop0Id);
        brepBuilder.FinishFace(surfaceId);

        var outcome = brepBuilder.Finish();
        if (brepBuilder.IsResultAvailable() && outcome.Equals(BRepBuilderOutcome.Success))
        {
            // The returned solid is a clone of the builder's result.
            var solidResult = SolidUtils.Clone(brepBuilder.GetResult());
            return solidResult;
        }
        else
        {
            return null;

        }
    }
}
