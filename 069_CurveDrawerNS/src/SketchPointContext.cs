/// <summary>
/// Holds two private holders: one for a point, and one for a point with an index.
/// </summary>
internal sealed class SketchPointContext
{
	private sealed class PointHolderA
	{
		public Autodesk.Revit.DB.XYZ point;
	}

	private sealed class PointIndexContext
	{
		public Autodesk.Revit.DB.XYZ point;

		public int index;
	}
}
