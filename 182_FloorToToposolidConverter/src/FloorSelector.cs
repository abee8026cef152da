/*
 * Collects the floors the command works on from the active document. PickFloors first refreshes
 * the stored UI document and document, so both always refer to the current active view's document.
 * A preselection wins when it holds at least one Floor that passes the acceptance check. Otherwise
 * the user picks elements interactively through the rules' selection filter and a localized
 * prompt.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using FloorToToposolidConverter.Entities.MultilangManagerNS;

internal sealed class FloorSelector : DataMapper
{
    private readonly IFloorFilterRules _selectionValidator;
    private readonly ILocalizer _multiLangManager;
    private UIDocument _uiDoc;
    private Document _doc;
    private readonly ElementFilter _filter;
    private readonly ISelectionFilter _floorSelectionFilter;

    public FloorSelector(IFloorFilterRules selectionValidator, ILocalizer multiLangManager)
    {
        this._selectionValidator = selectionValidator;
        this._multiLangManager = multiLangManager;
        this._filter = selectionValidator.CreateFloorFilter();
        this._floorSelectionFilter = selectionValidator.CreateFloorSelectionFilter();
    }

    public IList<Element> PickFloors(UIApplication uiapp)
    {
        SetDocuments(uiapp);
        // GetFromSelection returns null rather than an empty list, so the interactive pick happens
        // only when nothing usable was preselected.
        return GetFromSelection() ?? ChooseFromUserSelection();
    }

    private IList<Element> ChooseFromUserSelection()
    {
        try
        {
            return _uiDoc.Selection
                .PickObjects(ObjectType.Element, _floorSelectionFilter, _multiLangManager.Translate2(MultiLangKey.SelectionFloorText))
                .Select(_doc.GetElement).ToList();
        }
        catch 
        {
            return new List<Element>();
        }
    }
    
    private IList<Element> GetFromSelection()
    {
        var preselectedElements = _uiDoc.Selection
            .GetElementIds()
            .Select(_doc.GetElement)
            .Where(_filter.PassesFilter)
            .Where(AcceptableElement)
            .ToList();

        if (preselectedElements.Any())
            return preselectedElements; 
        return null;
    }

    private void SetDocuments(UIApplication uiapp)
    {
        _uiDoc = uiapp.ActiveUIDocument;
        _doc = _uiDoc.Document;
    }
    private bool AcceptableElement(Element element)
    {
        // Keeps preselected elements for which IsEligibleFloor returns false.
        return !_selectionValidator.IsEligibleFloor(element);
    }
}
