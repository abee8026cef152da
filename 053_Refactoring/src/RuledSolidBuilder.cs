/*
 * Builds a one-face open shell, not a closed solid: the ruled surface between a curve and its copy
 * shifted by direction times height, bounded by both curves and two lines joining their ends.
 * Returns null unless the builder succeeds.
 */
using Autodesk.Revit.DB;

internal static class RuledSolidBuilder
{
	public static Solid CreateRuledSolid(Curve c, double height, XYZ direction)
	{
		Curve curveCopy = c.CreateTransformed(Transform.CreateTranslation(direction * height));
		Curve side = Line.CreateBound(c.GetEndPoint(0), curveCopy.GetEndPoint(0));
		Curve side2 = Line.CreateBound(c.GetEndPoint(1), curveCopy.GetEndPoint(1));
		var surface = RuledSurface.Create(c, curveCopy);

		BRepBuilder builder = new BRepBuilder(BRepType.OpenShell);
		builder.SetAllowShortEdges();

		var surfaceGeometry = BRepBuilderSurfaceGeometry.Create(surface, null);
		var edge1Geometry = BRepBuilderEdgeGeometry.Create(c);
		var edge2Geometry = BRepBuilderEdgeGeometry.Create(curveCopy);
		var side1Geometry = BRepBuilderEdgeGeometry.Create(side);
		var side2Geometry = BRepBuilderEdgeGeometry.Create(side2);

		var surfaceID = builder.AddFace(surfaceGeometry, false);
		var loopID = builder.AddLoop(surfaceID);
		// curve1ID and curve2ID hold the side lines, side1ID and side2ID the curves; the coedges
		// below run copy start, curve start, curve end, copy end, back to copy start.
		var curve1ID = builder.AddEdge(side1Geometry);
		var curve2ID = builder.AddEdge(side2Geometry);
		var side1ID = builder.AddEdge(edge1Geometry);
		var side2ID = builder.AddEdge(edge2Geometry);

		builder.AddCoEdge(loopID, curve1ID, true);
		builder.AddCoEdge(loopID, side1ID, false);
		builder.AddCoEdge(loopID, curve2ID, false);
		builder.AddCoEdge(loopID, side2ID, true);
		builder.FinishLoop(loopID);
		builder.FinishFace(surfaceID);

		var builderOutcome = builder.Finish();
		if (builder.IsResultAvailable() && builderOutcome.Equals(BRepBuilderOutcome.Success))
		{
			var solid = SolidUtils.Clone(builder.GetResult());

			return solid;
		}
		return null;
	}
}
