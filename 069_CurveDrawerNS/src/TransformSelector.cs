/*
 * Curve projector with a nested plane transform that builds its Revit transform from a plane once.
 */
using Autodesk.Revit.DB;

internal sealed partial class TransformSelector : ICurveProjector
{
	public TransformSelector()
	{
	}

	internal sealed partial class PlaneTransform
	{
		private readonly Transform transform;

		public PlaneTransform(Plane plane)
		{
			transform = CreateTransform(plane);
		}
	}
}
