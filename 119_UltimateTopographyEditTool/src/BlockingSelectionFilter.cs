using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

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
