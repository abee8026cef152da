/*
 * A CurveCommandBase that holds a SketchElementView. Its holders keep one point, a point list, or
 * a back reference together with start and end points, a CurveTypeKind and a transform.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal sealed class SpiralCurveBuilder : CurveCommandBase
{
	private SketchElementView elementView;

	private sealed class PointContextTwo
	{
		public XYZ point;
	}

	private sealed class TransformContextTwo
	{
		public SpiralCurveBuilder owner;

		public XYZ startPoint;

		public XYZ endPoint;

		public CurveTypeKind unitType;

		public Transform transform;
	}

	private sealed class PointListContext
	{
		public IList<XYZ> points;
	}
}
