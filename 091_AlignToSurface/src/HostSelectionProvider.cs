/*
 * Runs the interactive host-picking stage of the alignment command: inside one transaction group
 * it makes Generic Model visible on the working views, then loops on a Revit pick prompt whose
 * kind depends on the current selection mode, and checks the shared state's status each time that
 * prompt throws. In the element mode each pick toggles an element and its connected elements in
 * and out of a highlighted selection keyed by reference, and the count is pushed to the accessor
 * after every change. When the loop ends, the group is rolled back. Only an Ok status then leads
 * to gathering host references and calling the aligner, wrapped in licence Run and Finish calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NordeZa.InterfaceTools;
using NordeZa.InterfaceTools.ViewNavigatorNS;
using AlignToSurface;
using AlignToSurface.Entities.Common;
using AlignToSurface.Entities.Filters;
using AlignToSurface.Entities.HostElementsCollectorNS;
using AlignToSurface.Entities.Messages.NotAllElementsFoundHostMessageNS;
using AlignToSurface.Entities.MultilangManagerNS;
using AlignToSurface.Entities.SelectedElement;
using AlignToSurface.Entities.SelectionProvider;
using AlignToSurface.Entities.SurfaceAligner;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using LicenseManager;

internal sealed class HostSelectionProvider : ISelectionProvider
{
    private readonly IFilterFactory filterFactory;
    private readonly ISelectedElemFactory selectedElemFactory;
    private readonly ICurrentState currentState;
    private readonly IElementCountAccessor elementCountAccessor;
    private readonly ISurfaceAligner surfaceAligner;
    private IViewNavigator viewNavigator;
    private readonly IHostElementsCollector hostElementsCollector;
    private readonly INotAllElementsFoundHostMessage notAllElementsFoundHostMessage;
    private readonly IMultiLangManager multiLangManager;
    private Document document;
    private UIDocument uIDocument;
    /// <summary>
    /// Keyed by the picked Reference, but lookups never use the dictionary key directly: they scan
    /// for a key with the same element and linked-element ids (see IsEqualRefs).
    /// </summary>
    private Dictionary<Reference, ISelectedElement> selectedElements;
    private HighliteOptions margins;
    /// <summary>
    /// Holds the selection's references while the FindMyHost mode is active, so the highlighted
    /// selection can be rebuilt when the mode is switched back.
    /// </summary>
    private IList<Reference> currentSelectedReferenceList;
    /// <summary>
    /// Set only by an Ok status; it decides whether the result is processed or the licence run is
    /// cancelled.
    /// </summary>
    private bool isOk;
    private UIApplication uIApplication;

    public HostSelectionProvider(IFilterFactory filterFactory, ISelectedElemFactory selectedElemFactory,
        ICurrentState currentState, IElementCountAccessor elementCountAccessor, ISurfaceAligner surfaceAligner,
        IHostElementsCollector hostElementsCollector, INotAllElementsFoundHostMessage notAllElementsFoundHostMessage,
        IMultiLangManager multiLangManager)
    {
        this.filterFactory = filterFactory;
        this.selectedElemFactory = selectedElemFactory;
        this.currentState = currentState;
        this.elementCountAccessor = elementCountAccessor;
        this.surfaceAligner = surfaceAligner;
        this.hostElementsCollector = hostElementsCollector;
        this.notAllElementsFoundHostMessage = notAllElementsFoundHostMessage;
        this.multiLangManager = multiLangManager;
    }

    public void Start(UIApplication uiapp, IList<Element> elements)
    {
        // All per-run state is reset here, so the same instance can serve the command again.
        isOk = false;
        uIApplication = uiapp;
        uIDocument = uiapp.ActiveUIDocument;
        document = uiapp.ActiveUIDocument.Document;
        viewNavigator = WindowTools.ViewNavigator;
        selectedElements = new Dictionary<Reference, ISelectedElement>();
        currentSelectedReferenceList = new List<Reference>();
        margins = new HighliteOptions(uIDocument);
        // Every transaction made while prompting, including the view-graphics changes and the
        // highlighting, is committed inside this group and undone by its rollback.
        var transactionGroup = new TransactionGroup(document);
        try
        {
            transactionGroup.Start();
            ControlViewGraphics();
            // A pick that returns normally loops straight back to the next prompt; only an
            // exception from the prompt leads to the status check that can end the loop.
            while (true)
            {
                try
                {
                    PromtUser();
                }
                catch (Exception)
                {
                    if (IsBreakConditionMet())
                    {
                        break;
                    }
                }
            }

            // The navigator state is captured before the rollback and reapplied after it.
            viewNavigator.Save(uIDocument);
            transactionGroup.RollBack();
            viewNavigator.Restore();
        }
        finally
        {
            transactionGroup.Dispose();
        }

        // Close, Cancel, or a User status with the window no longer active, all leave isOk false
        // and end here.
        if (!isOk)
        {
            EnvLicenseManagerProvider.GetInstance().Cancel(uIApplication,
                System.Reflection.Assembly.GetExecutingAssembly().Location);
            return;
        }

        // Runs after the group's rollback, so the aligner's changes are not undone by it.
        ProcessResult(elements);
    }

    private void ProcessResult(IList<Element> elements)
    {
        var references = SelectReferences();
        // An empty list (nothing selected, or no hosts found) posts the message and cancels the
        // licence run instead of aligning.
        if (!references.Any())
        {
            ShowMessageNoSelected();
            EnvLicenseManagerProvider.GetInstance().Cancel(uIApplication,
                System.Reflection.Assembly.GetExecutingAssembly().Location);
            return;
        }

        // Run is reported just before the alignment and Finish just after it.
        EnvLicenseManagerProvider.GetInstance().Run(uIApplication,
            System.Reflection.Assembly.GetExecutingAssembly().Location);
        surfaceAligner.Align(document, elements, references, elementCountAccessor.GetElementCount());
        EnvLicenseManagerProvider.GetInstance().Finish(uIApplication,
            System.Reflection.Assembly.GetExecutingAssembly().Location);
    }

    private void ShowMessageNoSelected()
    {
        notAllElementsFoundHostMessage.Post(document);
    }

    private IList<Reference> SelectReferences()
    {
        switch (currentState.SelectionMode)
        {
            case SelectionMode.AlignToSelectedElements: return SelectByElements();
            case SelectionMode.FindMyHost: return SelectByPick();
            default: throw new ArgumentOutOfRangeException();
        }
    }

    private IList<Reference> SelectByElements()
    {
        // Only the stored Reference of each selected wrapper is passed on; the dictionary keys are
        // not used.
        return selectedElements.Select(p => p.Value.Reference).ToList();
    }

    private IList<Reference> SelectByPick()
    {
        // In this mode the hosts come from the collector working on the active graphical view, not
        // from user picks.
        return hostElementsCollector.GetHostReferences(uIDocument.ActiveGraphicalView);
    }

    private bool IsBreakConditionMet()
    {
        switch (currentState.Status)
        {
            case Status.Close: return true;
            case Status.Cancel: return true;
            // A User status while the window is active clears the current selection and keeps
            // prompting; if the window has closed, the loop ends.
            case Status.User:
                if (ViewStatus.IsWindowActive)
                {
                    UpdateSelectionResult();
                    return false;
                }
                else
                {
                    return true;
                }
            case Status.Ok:
                isOk = true;
                return true;
            // The mode has already been changed in the shared state, so the handler is chosen by
            // the new mode.
            case Status.ChangeSelectionMode:
                SelectionChangedAction();
                return false;
            default: throw new ArgumentOutOfRangeException();
        }
    }

    private void SelectionChangedAction()
    {
        // The new mode AlignToSelectedElements restores the saved selection; the new mode
        // FindMyHost saves it and then clears it.
        switch (currentState.SelectionMode)
        {
            case SelectionMode.AlignToSelectedElements:
                OnMovedFromElementsToPicked();
                break;
            case SelectionMode.FindMyHost:
                OnMovedFromPickToElements();
                break;
            default: throw new ArgumentOutOfRangeException();
        }
    }

    private void OnMovedFromElementsToPicked()
    {
        // Wrappers are rebuilt from the saved references because the previous ones were dropped
        // when the selection was cleared.
        selectedElements = currentSelectedReferenceList
            .ToDictionary(p => p, p => selectedElemFactory.Create(document, p));
        HighliteSelectedElements();
    }

    private void HighliteSelectedElements()
    {
        using(Transaction t = new Transaction(document))
        {
            t.Start("ArchUnhighlightElements");
            selectedElements.Select(p => p.Value).ToList().ForEach(HighliteElement);
            t.Commit();
        }
            
        UpdateSelectionText();
    }

    private void OnMovedFromPickToElements()
    {
        // Saves the references first, because UpdateSelectionResult replaces selectedElements with
        // an empty dictionary.
        currentSelectedReferenceList = selectedElements.Select(p => p.Value.Reference).ToList();
        UpdateSelectionResult();
    }

    private void UpdateSelectionResult()
    {
        using (Transaction t = new Transaction(document))
        {
            t.Start("ArchUpdateSelection");
            // Highlighting is undone inside a committed transaction before the dictionary is
            // dropped; after the swap the wrappers are no longer reachable to unhighlight.
            selectedElements.Select(p => p.Value).ToList().ForEach(UnhighliteElement);
            t.Commit();
        }
        selectedElements = new Dictionary<Reference, ISelectedElement>();
        UpdateSelectionText();
        
    }

    private void ControlViewGraphics()
    {
        Transaction transaction = new Transaction(document);
        try
        {
            transaction.Start("Turn");
            // Applied to every view in the highlight options' list; each view's changes are undone
            // later with the group.
            margins.ViewList.ForEach(ShowGenericModelCategory);
            transaction.Commit();
        }
        finally
        {
            transaction.Dispose();
        }
    }

    private void PromtUser()
    {
        switch (currentState.SelectionMode)
        {
            case SelectionMode.AlignToSelectedElements:
                PromtHostElementSelection();
                break;
            case SelectionMode.FindMyHost:
                PromtHostSelection();
                break;
            default: throw new ArgumentOutOfRangeException();
        }
    }

    private void PromtHostSelection()
    {
        // A pick of object type Nothing; the loop moves on to the status check only when this call
        // throws.
        uIDocument.Selection.PickObject(ObjectType.Nothing);
    }

    private void PromtHostElementSelection()
    {

        // Set before the pick, so the flag is already true while the user is being prompted.
        currentState.IsHostSelectionStarted = true;
        Transaction transaction = new Transaction(document);
        try
        {
            // Any highlight and selection changes are committed only after a successful pick; if
            // PickObject throws, disposal without Commit discards the transaction and the
            // exception reaches the loop in Start.
            transaction.Start("ACCHSLiveHide");
            var rf = uIDocument.Selection.PickObject(ObjectType.PointOnElement, filterFactory.HostFilter(),
                multiLangManager.Translate2(MultiLangKey.FilterSelectHostElements));
            // Picking works as a toggle: a second pick on an element that is already selected
            // removes it together with its selected connected elements.
            if (IsElementAlreadyInSelectionList(rf))
            {
                RemoveProcess(rf);
            }
            else
            {
                AddProcess(rf);
            }

            UpdateSelectionText();
            transaction.Commit();
        }
        finally
        {
            transaction.Dispose();
        }
    }

    private void AddProcess(Reference rf)
    {
        var targetElem = selectedElemFactory.Create(document, rf);
        // Connected elements are filtered against the selection as it stands before anything from
        // this pick is added.
        var elementList = GetConnectedElementReferenceList(targetElem);
        elementList.Add(targetElem);

        foreach (var elem in elementList)
        {
            elem.Highlite(margins);
            AddElementToReferenceCollection(elem);
        }
    }

    private void RemoveProcess(Reference rf)
    {
        var sel = GetElementFromSelection(rf);

        // Only connected elements that are currently selected are collected, so the ones picked
        // separately before are removed as well, and unselected ones are ignored.
        var elementList = GetSelectedConnectedElementList(sel);
        elementList.Add(sel);

        foreach (var elem in elementList)
        {
            elem.Unhighlite(margins);
            RemoveElementFromReferenceCollection(elem.Reference);
        }
    }

    private IList<ISelectedElement> GetConnectedElementReferenceList(ISelectedElement elem)
    {
        // IsNotDuplicate keeps new wrappers only for references whose element is not selected yet.
        return elem.GetConnectedElementReferences().Where(IsNotDuplicate).Select(SelectedElemFromRef).ToList();
    }

    private IList<ISelectedElement> GetSelectedConnectedElementList(ISelectedElement elem)
    {
        return elem.GetConnectedElementReferences().Where(IsElementAlreadyInSelectionList)
            .Select(GetElementFromSelection).ToList();
    }

    private void UpdateSelectionText()
    {

        elementCountAccessor.SetElementsCountString(selectedElements.Count.ToString());
    }

    private void AddElementToReferenceCollection(ISelectedElement elem)
    {
        selectedElements.Add(elem.Reference, elem);
    }

    private void RemoveElementFromReferenceCollection(Reference referenceToRemove)
    {
        var keyToRemove = selectedElements.FirstOrDefault(p => IsEqualRefs(p.Key, referenceToRemove)).Key;
        selectedElements.Remove(keyToRemove);
    }

    private ISelectedElement GetElementFromSelection(Reference referenceToRemove)
    {
        return selectedElements.FirstOrDefault(p => IsEqualRefs(p.Key, referenceToRemove)).Value;
    }

    private bool IsElementAlreadyInSelectionList(Reference rf)
    {
        return selectedElements.Any(p => IsEqualRefs(p.Key, rf));
    }

    private bool IsEqualRefs(Reference x, Reference y)
    {
        // Matches by element identity, not by where the element was picked: two picks on different
        // faces of the same wall give different Reference objects with equal ids, so the second
        // pick counts as already selected.
        return x.ElementId.Equals(y.ElementId) && x.LinkedElementId.Equals(y.LinkedElementId);
    }

    private ISelectedElement SelectedElemFromRef(Reference reference)
    {
        return selectedElemFactory.Create(document, reference);
    }

    private void HighliteElement(ISelectedElement elem)
    {
        elem.Highlite(margins);
    }

    private void UnhighliteElement(ISelectedElement elem)
    {
        elem.Unhighlite(margins);
    }

    private void ShowGenericModelCategory(View view)
    {
        // Views in temporary hide/isolate mode are left untouched.
        if (view.IsInTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate))
        {
            return;
        }

        // The view template is detached before the category check, so this happens even when
        // Generic Model is already visible.
        view.ViewTemplateId = ElementId.InvalidElementId;
        // If the category is already shown, nothing else changes.
        if (!view.GetCategoryHidden(new ElementId(BuiltInCategory.OST_GenericModel)))
        {
            return;
        }
        // Shows the category and then hides each Generic Model element already in the view, so the
        // category is on while the elements it already had stay hidden.
        view.SetCategoryHidden(new ElementId(BuiltInCategory.OST_GenericModel), false);
        ICollection<ElementId> pointers =
            new FilteredElementCollector(document, view.Id)
                .OfCategory(BuiltInCategory.OST_GenericModel)
                .ToElementIds();
        // HideElements is called only when the collector found at least one element.
        if(pointers.Any())
        {
            view.HideElements(pointers);
        }
    }

    private bool IsNotDuplicate(Reference x)
    {
        return !IsElementAlreadyInSelectionList(x);
    }
}
