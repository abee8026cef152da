/*
 * Drives an interactive pick-and-highlight loop for the resulting surface tool inside Revit.
 * Initialize must run first: it caches the active document and selection, which every pick and
 * transaction below uses. GetElements then repeats picks, by rectangle or by single element
 * depending on the control panel's line source, until the settings window closes or the source
 * becomes Play. Each pick is shown through the element display inside a transaction, and the
 * highlighted count is pushed back to the settings panel.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ResultingSurfaceIoC.Entities.MultilangManagerNS;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class HighlightWorkflow : WorkflowBase
{
    #region FIELDS

    private readonly IResultApplier _synchronousStepsControlPanelEntity;
    private readonly HighlightSettings _acquisitionPanelEntity;
    private readonly IElementSelectionFilter _elementsSelectorService;
    private readonly IElementDisplay _highlightRegisterEntity;
    private readonly ElementCollector _elementsGetterService;
    private readonly EditCommandBase _screenSelectionBoxService;
    private readonly ITranslator _translator;

    /// <summary>
    /// These four are null until Initialize runs.
    /// </summary>
    private UIApplication _uiApplication;
    private Selection _selection;
    private Document _revitDoc;
    private UIDocument _uidocument;

    #endregion FIELDS

    #region CONSTRUCTOR

    public HighlightWorkflow(
        IResultApplier synchronousStepsControlPanelEntity,
        HighlightSettings acquisitionPanelEntity,
        IElementSelectionFilter elementsSelectorService,
        IElementDisplay highlightRegisterEntity,
        ElementCollector elementsGetterService,
        EditCommandBase screenSelectionBoxService,
        ITranslator translator)
    {
        _synchronousStepsControlPanelEntity = synchronousStepsControlPanelEntity;
        _acquisitionPanelEntity             = acquisitionPanelEntity;
        _elementsSelectorService            = elementsSelectorService;
        _highlightRegisterEntity            = highlightRegisterEntity;
        _elementsGetterService              = elementsGetterService;
        _screenSelectionBoxService          = screenSelectionBoxService;
        _translator                         = translator;
    }

    #endregion CONSTRUCTOR

    #region METHODS

    public void Initialize(UIApplication revitUI)
    {
        _uiApplication     = revitUI;
        _selection         = revitUI.ActiveUIDocument.Selection;
        _revitDoc          = revitUI.ActiveUIDocument.Document;
        _uidocument        = revitUI.ActiveUIDocument;
        // Gives the display the application before any ShowElements call.
        _highlightRegisterEntity.Execute(revitUI);
    }

    public void HighlightElements(IList<ElementId> lastSelectedElemIdList)
    {
        PreviewListOfElementsSelectedInFindNewProcess(lastSelectedElemIdList, HighlightMode.HighlightNew);
    }
    public bool GetElements()
    {
        // Both preview processes always return false, so this loops until the window is closed or
        // the line source is Play or another unlisted value.
        while (!TryGetElementsWithSelection()) { }
        // True only when the loop ended on Play; a closed window yields false unless the source is
        // Play.
        return RunSelection();
    }

    private bool RunSelection()
    {
        return _synchronousStepsControlPanelEntity.GetLineSource().Equals(LineSource.Play);
    }

    private bool TryGetElementsWithSelection()
    {
        if (!ResultingSurfaceSelectionIsActive())
            return true;

        switch (_synchronousStepsControlPanelEntity.GetLineSource())
        {
            case LineSource.Play:
                return true;
            case LineSource.FindNew:
                return PreviewElementsWithFindNewSelectionProcess();
            case LineSource.ReferenceChange:
                return PreviewElementsWithRectangleSelectionProcess();
            default:
                return true;
        }
    }

    private bool PreviewElementsWithRectangleSelectionProcess()
    {
        try
        {
            // Switches the panel to FindNew before picking, so the next loop pass runs the
            // single-element process.
            _synchronousStepsControlPanelEntity.Apply(ScanOptions.WithRectangle);
            _synchronousStepsControlPanelEntity.Apply(HighlightMode.HighlightNew);
            _synchronousStepsControlPanelEntity.Apply(LineSource.FindNew);

            var mainElemIdList = GetMainElementIdList();
            var msg = _translator.Translate(MultiLangKey.SlElementsRectangle);
            var elements = _selection.PickElementsByRectangle(
                _elementsSelectorService.CreateFilter(mainElemIdList),
                msg);
            _synchronousStepsControlPanelEntity.Apply(ScanOptions.Idle);

            IList<ElementId> elemIdList = PreProcessElements(elements);
            // Uses the panel's current mode, which may differ from HighlightNew set above.
            PreviewListOfElementsSelectedInFindNewProcess(elemIdList, _synchronousStepsControlPanelEntity.GetHighlightMode());
        }
        catch { }
        return false;
    }

    private IList<ElementId> GetMainElementIdList()
    {
        // Unless the creation mode is IgnoreExisting, the current element id is passed to the
        // selection filter; otherwise the filter gets an empty list.
        if (!_acquisitionPanelEntity.GetCreationMode().Equals(Model.CreationMode.IgnoreExisting))
            return new List<ElementId>() { _highlightRegisterEntity.GetCurrentElementId() };
        return new List<ElementId>();
    }

    private IList<ElementId> PreProcessElements(IList<Element> elements)
    {
        // For any mode except Unhighlight, the rectangle's picked elements are used directly.
        if (!_synchronousStepsControlPanelEntity.GetHighlightMode().Equals(HighlightMode.Unhighlight))
            return elements.Select((x) => x.Id).ToList();

        // In Unhighlight mode the picked elements are discarded and elements are instead collected
        // from the active view at the selection box's points.
        var xyPoint = _screenSelectionBoxService.GetClickCategoryGUIPoints();
        return _elementsGetterService.FromUidocumentView(_uidocument.ActiveGraphicalView, xyPoint).Select((x) => x.Id).ToList();
    }

    private bool PreviewElementsWithFindNewSelectionProcess()
    {
        try
        {
            _synchronousStepsControlPanelEntity.Apply(ScanOptions.FindNew);
            _synchronousStepsControlPanelEntity.Apply(HighlightMode.Invert);
            // Turns the screen selection box off for the single-element pick.
            _screenSelectionBoxService.SetActive(false);

            var mainElemIdList = GetMainElementIdList();
            var msg = _translator.Translate(MultiLangKey.SlElements);
            // Picks exactly one element; cancelling throws and skips the preview.
            var elementReference = _selection.PickObject(ObjectType.Element, _elementsSelectorService.CreateFilter(mainElemIdList), msg);

            PreviewListOfElementsSelectedInFindNewProcess(new List<ElementId> { elementReference.ElementId }, _synchronousStepsControlPanelEntity.GetHighlightMode());
        }
        catch { }

        // Runs whether the pick succeeded or was cancelled.
        _synchronousStepsControlPanelEntity.Apply(ScanOptions.Idle);
        // Raises the panel's level by one after every pass, e.g. from 2 to 3.
        _synchronousStepsControlPanelEntity.Apply(_synchronousStepsControlPanelEntity.Level() + 1);
        return false;
    }

    private void PreviewListOfElementsSelectedInFindNewProcess(IList<ElementId> selectedElements, HighlightMode highlight)
    {
        // Changing element display modifies the document, so ShowElements needs an open
        // transaction.
        using (Transaction trans = new Transaction(_revitDoc))
        {
            trans.Start(ConstStrings.HIGHLIGHT_CONST);
            _highlightRegisterEntity.ShowElements(selectedElements, highlight);
            trans.Commit();
        }

        // Reports the total highlighted after this change, not just the number of elements in this
        // call.
        _acquisitionPanelEntity.SetElementsCount(_highlightRegisterEntity.GetHighlightedIds().Count);
    }

    private bool ResultingSurfaceSelectionIsActive()
    {
        return _acquisitionPanelEntity.IsWindowOpen();
    }

    public IList<ElementId> RegisterHighlightedIdList()
    {
        // Returns a new list, so later highlighting does not change what the caller holds.
        return _highlightRegisterEntity.GetHighlightedIds().ToList();
    }

    public ElementId GetElementId()
    {
        return _highlightRegisterEntity.GetCurrentElementId();
    }
    #endregion METHODS
}
