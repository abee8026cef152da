/*
 * Returns the ids of the toposolids to edit. Ids already selected in the UI document are kept only
 * if the filter factory allows the element, the element is not monitored, and it is a Toposolid;
 * when none remain, PickElementIds supplies the ids.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ToposolidSelector : IElementIdProvider
{
    private readonly ISelectionFilterFactory selectionFilterFactory;
    private          Document                document;
    private          Selection               selection;

    public ToposolidSelector(ISelectionFilterFactory _selectionFilterFactory)
    {
        selectionFilterFactory = _selectionFilterFactory;
    }

    public IList<ElementId> GetElementIds(UIDocument _uiDocument)
    {
        SetContext(_uiDocument);

        // GetPreselectedIds returns null instead of an empty list, so the ?? fallback to picking
        // runs whenever no preselected element qualifies.
        return GetPreselectedIds() ?? PickElementIds();
    }

    private IList<ElementId> GetPreselectedIds()
    {
        List<Element> elements = selection.GetElementIds().Select(_id => document.GetElement(_id))
            .Where(selectionFilterFactory.IsAllowed).Where(IsNotMonitored).Where(_element => _element is Toposolid).ToList();

        if (CollectionHelper.IsNullOrEmpty(elements))
        {
            return null;
        }

        return elements.Select(_element => _element.Id).ToList();
    }

    private void SetContext(UIDocument _uiDocument)
    {
        document  = _uiDocument.Document;
        selection = _uiDocument.Selection;
    }

    private bool IsNotMonitored(Element _element)
    {
        return !selectionFilterFactory.IsMonitored(_element);
    }
}
