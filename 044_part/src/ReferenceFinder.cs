/*
 * Obtains Revit references for edges, either by asking the user to pick one or by scanning an
 * element's solid geometry for the first straight edge that is not vertical.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

internal sealed partial class ReferenceFinder
{
	public ReferenceFinder()
	{
	}

	public static Reference PickFaceReference(Document doc, ISelectionFilter selectionFilter)
	{
		Reference reference = null;

		// A user cancellation or any other exception is swallowed, and the method then returns
		// null.
		try
		{
			UIDocument uIDocument = new UIDocument(doc);
			if (uIDocument != null)
			{
				RevitExtensions.ActivateDefaultView(uIDocument);
			}

			reference = uIDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Edge, selectionFilter, TranslatorLoader.Translate(StringDecoder.aza(117544843)));
		}
		catch (Exception)
		{
		}

		return reference;
	}

	public static Reference FindNonVerticalEdgeReference(Autodesk.Revit.DB.Element element)
	{
		// ComputeReferences is needed so that edges carry a Reference to return; only top-level
		// Solid objects are kept, so geometry nested in instances is not searched.
		List<Solid> list = (from o in element.get_Geometry(new Options
		{
			ComputeReferences = true,
			IncludeNonVisibleObjects = true
		})
		where o is Solid
		select o).Cast<Solid>().ToList<Solid>();

		List<Edge> edges = Enumerable.ToList<Edge>(list.SelectMany(ReferenceFinder.EdgeSelectorCache.EdgeSelector ?? (ReferenceFinder.EdgeSelectorCache.EdgeSelector = new Func<Solid, IEnumerable<Edge>>(ReferenceFinder.EdgeSelectorCache.Instance.ajm))));

		foreach (Edge edge in edges)
		{
			Curve curve = edge.AsCurve();

			// Edges are tested in order and the first Line not pointing along +Z or -Z wins:
			// direction (1,0,0) qualifies but (0,0,-1) does not. Curved edges are skipped, and
			// null means no edge qualified.
			if (curve is Line && !((Line)curve).Direction.IsAlmostEqualTo(XYZ.BasisZ) && !((Line)curve).Direction.IsAlmostEqualTo(XYZ.BasisZ.Negate()))
			{
				return edge.Reference;
			}
		}
		return null;
	}

	[Serializable]

	private sealed partial class EdgeSelectorCache
	{
		public static readonly ReferenceFinder.EdgeSelectorCache Instance = new ReferenceFinder.EdgeSelectorCache();

		public static Func<Solid, IEnumerable<Edge>> EdgeSelector;
	}
}
