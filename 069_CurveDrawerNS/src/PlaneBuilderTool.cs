/*
 * A CurveSettingsStore that keeps a view-plane handler from its constructor, a transform and a
 * plane. Its holders group three points, a TessellatedShapeBuilder, or a point with an index.
 * FaceFilterCache has a slot that tests TessellatedFace values.
 */
using System;
using Autodesk.Revit.DB;

internal sealed class PlaneBuilderTool : CurveSettingsStore
{
	private readonly IViewPlaneHandler viewPlaneHandler;

	private Autodesk.Revit.DB.Transform transform;

	private Autodesk.Revit.DB.Plane plane;

	public PlaneBuilderTool(IViewPlaneHandler handler)
	{
		viewPlaneHandler = handler;
	}

	private sealed class PointsContext
	{
		public XYZ startPoint;

		public XYZ midPoint;

		public XYZ endPoint;
	}

	[Serializable]
	private sealed class FaceFilterCache
	{
		public static readonly FaceFilterCache Instance = new FaceFilterCache();

		public static Func<TessellatedFace, bool> Filter;
	}

	private sealed class ShapeBuilderContext
	{
		public TessellatedShapeBuilder builder;
	}

	private sealed class PointIndexContextTwo
	{
		public Autodesk.Revit.DB.XYZ point;

		public int index;
	}
}
