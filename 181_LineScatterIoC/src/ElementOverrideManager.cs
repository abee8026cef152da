/*
 * Filters the given elements to those that pass IsOverridableElement and applies overrides as soon
 * as the manager is built. It keeps the document, a UI wrapper for it, separate lists for
 * candidate and overridden elements, and two override settings objects. The collector only stores
 * the selection-filter provider and element builder it receives.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed partial class ElementOverrideManager
{
	private Document Document;
	private UIDocument UiDocument;
	private List<Element> _elements = new List<Element>();
	private List<Element> _overriddenElements = new List<Element>();
	private OverrideGraphicSettings _elementOverrides = new OverrideGraphicSettings();
	private OverrideGraphicSettings _surfaceOverrides = new OverrideGraphicSettings();
	public ElementOverrideManager(Document doc, IList<Element> elements)
	{
		this.Document = doc;
		this.UiDocument = new UIDocument(doc);
		// ToList copies the filtered result, so later changes to the caller's list are not seen
		// here.
		this._elements = elements.Where(IsOverridableElement).ToList();
		// Runs last, so ApplyOverrides sees both document fields already set and only the filtered
		// elements.
		this.ApplyOverrides();
	}
}

internal sealed partial class ViewElementCollector : IViewReferenceSource
{
	private readonly ISelectionFilterProvider _selectionFilterProvider;
	private readonly IElementBuilder _elementBuilder;
	private View _view;
	private Document _doc;
	private Dictionary<ElementId, Element> _elements;
	public ViewElementCollector(ISelectionFilterProvider selectionFilterProvider, IElementBuilder elementBuilder)
	{
		this._selectionFilterProvider = selectionFilterProvider;
		this._elementBuilder = elementBuilder;
	}
}
