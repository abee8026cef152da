using System.Collections.Generic;
using Autodesk.Revit.DB;

internal sealed partial class GeometryCache : IReferenceValidator
{
	/// <summary>
	/// Entries are keyed by string.
	/// </summary>
	private Dictionary<string, GeometryEntry> entries;

	private Autodesk.Revit.DB.Document document;

	private sealed partial class GeometryEntry
	{
		/// <summary>
		/// Keeps the geometry together with the transform that places it.
		/// </summary>
		private readonly GeometryObject geometry;

		private Transform transform;

		public GeometryEntry(GeometryObject geometryObject, Transform entryTransform)
		{
			geometry = geometryObject;
			// The transform is set through SetTransform rather than by direct assignment.
			SetTransform(entryTransform);
		}
	}
}
