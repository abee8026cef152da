/*
 * Selection filter that admits elements passing a Revit element filter, which is fetched once at
 * construction from the view settings provider. Every reference is admitted.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

internal sealed class ElementSelectionFilter2 : ISelectionFilter
{
	private readonly ElementFilter _exceptionFilter;

	public ElementSelectionFilter2(ViewSettingsProvider elementFilterGenerator)
	{
		_exceptionFilter = elementFilterGenerator.GetElementFilter();
	}

	public bool AllowElement(Element element)
	{
		return _exceptionFilter.PassesFilter(element);
	}

	public bool AllowReference(Reference refer, XYZ point)
	{
		return true;
	}
}
