using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Finds geometry for references: the geometry object picked on an element (kept per reference),
/// and an index of the curves of a referenced element by their bounds.
/// </summary>
internal sealed partial class GeometryCache : IGeometryFinder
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

		public GeometryObject Geometry => geometry;

		public Transform Transform => transform;

		public void SetTransform(Transform value)
		{
			transform = value ?? Transform.Identity;
		}
	}

	/// <summary>
	/// Starts an empty cache for the document.
	/// </summary>
	public void FindGeometry(Document document)
	{
		this.document = document;
		entries = new Dictionary<string, GeometryEntry>();
	}

	/// <summary>
	/// Drops what the cache holds.
	/// </summary>
	public void FindGeometry()
	{
		entries?.Clear();
	}

	/// <summary>
	/// The geometry object of the reference on its element; the first answer for a reference is kept.
	/// </summary>
	public GeometryObject FindGeometry(Document document, Reference reference, XYZ point)
	{
		if (entries == null || this.document != document)
			FindGeometry(document);
		string key = reference.ConvertToStableRepresentation(document);
		if (entries.TryGetValue(key, out GeometryEntry cached))
			return cached.Geometry;
		Element element = document.GetElement(reference);
		GeometryObject geometry = element?.GetGeometryObjectFromReference(reference);
		if (geometry == null)
			return null;
		entries[key] = new GeometryEntry(geometry, null);
		return geometry;
	}

	/// <summary>
	/// The curves of the referenced element (its edges, lines and arcs), each under its bounds.
	/// </summary>
	public RTree.RTree<Curve> FindGeometry(Reference reference)
	{
		Element element = document?.GetElement(reference);
		if (element == null)
			return null;
		var tree = new RTree.RTree<Curve>();
		foreach (Curve curve in GetCurves(element.get_Geometry(new Options())))
		{
			var points = curve.Tessellate();
			tree.Add(new RTree.Rectangle(
				(float)points.Min(p => p.X), (float)points.Min(p => p.Y),
				(float)points.Max(p => p.X), (float)points.Max(p => p.Y),
				(float)points.Min(p => p.Z), (float)points.Max(p => p.Z)), curve);
		}
		return tree;
	}

	private static IEnumerable<Curve> GetCurves(GeometryElement geometry)
	{
		if (geometry == null)
			yield break;
		foreach (GeometryObject item in geometry)
		{
			switch (item)
			{
				case Curve curve:
					yield return curve;
					break;
				case Solid solid:
					foreach (Edge edge in solid.Edges)
						yield return edge.AsCurve();
					break;
				case GeometryInstance instance:
					foreach (Curve curve in GetCurves(instance.GetInstanceGeometry()))
						yield return curve;
					break;
			}
		}
	}
}
