using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.BoundingBoxExtensionsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Keeps bounding boxes per view id until Reset is called. Reset must run before the first lookup,
/// because the dictionary and document are only set there.
/// </summary>
internal sealed class BoundsCache : IBoundingBoxProvider
{
	private Dictionary<ElementId, BoundingBoxXYZ> filtersBox;

	private Document doc;

	public BoundsCache()
	{
	}

	public void Reset(Document document)
	{
		doc = document;
		filtersBox = new Dictionary<ElementId, BoundingBoxXYZ>();
	}

	public BoundingBoxXYZ GetElementBoundingBox(ElementId vw)
	{
		// A null result is cached but never read back as a hit, so a view with no common box is
		// recomputed on every call.
		return GetFromMemory(vw) ?? GetAndWriteToMemory(vw);
	}

	private BoundingBoxXYZ GetAndWriteToMemory(ElementId vw)
	{
		BoundingBoxXYZ boundingBoxForFilter = GetBoundingBoxForFilter(vw);
		// Assigning by key overwrites a null box stored earlier for the same view.
		filtersBox[vw] = boundingBoxForFilter;
		return boundingBoxForFilter;
	}

	private BoundingBoxXYZ GetBoundingBoxForFilter(ElementId id)
	{
		View v = doc.GetElement(id) as View;
		// Elements of the given built-in category are excluded (the filter is inverted); the rest
		// of the elements visible in the view form the box.
		ElementCategoryFilter filter = new ElementCategoryFilter((BuiltInCategory)(-2000055), true);
		return new FilteredElementCollector(doc, id).WhereElementIsNotElementType().WherePasses(filter)
			.ToElements()
			.GetElementsCommonBox(v);
	}

	private BoundingBoxXYZ GetFromMemory(ElementId vw)
	{
		if (!filtersBox.TryGetValue(vw, out var value))
		{
			return null;
		}
		return value;
	}
}
