/*
 * Takes a document and elements, keeps those that pass IsCandidate, and applies graphic overrides
 * at once, so building an instance already acts on the document.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed partial class GraphicOverrideApplier
{
    private Document _doc;
    private UIDocument _uiDoc;
    private List<Element> _elements = new List<Element>();
    private List<Element> _overriddenElements = new List<Element>();
    private OverrideGraphicSettings _highlightSettings = new OverrideGraphicSettings();
    private OverrideGraphicSettings _defaultSettings = new OverrideGraphicSettings();

    public GraphicOverrideApplier(Document doc, IList<Element> elements)
    {
        _doc = doc;
        _uiDoc = new UIDocument(doc);
        // ToList copies the filtered subset, so later changes to the caller's list don't reach it.
        _elements = elements.Where(IsCandidate).ToList();
        ApplyOverrides();
    }
}
