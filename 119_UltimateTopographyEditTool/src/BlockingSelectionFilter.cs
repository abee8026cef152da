using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

/// <summary>
/// Rejects every element and reference, so the user cannot pick anything while this filter is
/// active.
/// </summary>
internal sealed class BlockingSelectionFilter : ISelectionFilter
{
	public bool AllowElement(Element element)
	{
		return false;
	}

	public bool AllowReference(Reference reference, XYZ position)
	{
		return false;
	}
}
