/*
 * Runs an interactive Revit selection session in which the user picks elements one at a time or by
 * rectangle, and each pick is passed to a PickHighlighter and reported to a PickProcessor. Start
 * installs window hooks, opens a transaction and highlights any preselected references.
 * BeforeStart then calls QuaryInspection repeatedly until it returns false, which happens once
 * IsStart is cleared. Elements from linked documents are copied into the host as DirectShapes.
 * _directShapesCorrelations maps each copy back to its link instance and linked element, so
 * PrepareResults can return link references. Afterwards hooks are removed, the highlighter is shut
 * down, and the transaction is rolled back or committed as the options say.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using WizardPickObjects;
using WizardPickObjects.MultiPickObject;
using WizardPickObjects.MultiPickObject.Entities;
using WizardPickObjects.MultiPickObject.Resources;
using static WizardPickObjects.MultiPickObject.PickProcessorOptions;

/// <summary>
/// The general class for processing the selection of objects.
/// </summary>
internal sealed class MultiPickWizard : ApplicationHost
{
    #region Private fields
    private Document Doc;
    private UIDocument UIDoc;
    private PickHighlighter Highlighter;
    private ViewRectangleSelector RectangleSelector;
    /// <summary>
    /// Installed on every Start; its firstCommandPending and secondCommandPending flags also act as
    /// forced Shift and Ctrl in SetConnection.
    /// </summary>
    private WindowHookService HookService;
    /// <summary>
    /// Created only when tab iteration over elements is enabled and null otherwise, which is why
    /// its calls use null-conditional access.
    /// </summary>
    private WindowHookInstaller HookInstaller;
    private PickProcessor Processor;

    /// <summary>
    /// The session result, filled once when the loop in BeforeStart ends; the parameterless
    /// PrepareResults reads it.
    /// </summary>
    private List<SelectedElement> PickResults = new List<SelectedElement>();
    /// <summary>
    /// SelectObject or RectangleSelection only while a blocking Revit pick call runs, and
    /// CloseWizard otherwise, so GetPickState tells outside code which prompt is active.
    /// </summary>
    private ActivationMode PickState = ActivationMode.CloseWizard;
    /// <summary>
    /// Set from outside through SetSelectionMode and read by QuaryInspection on each turn of the
    /// loop; completed picks set it back to PickObjectSelection.
    /// </summary>
    private PostAction CurrentSelectionMode = PostAction.PickObjectSelection;
    private PickProcessorOptions PickProcessorOptions;
    private PickMode CurrentClickType = PickMode.Simple;

    /// <summary>
    /// IsStart keeps the pick loop running; IsCanceled is set only when a single pick throws while
    /// no programmatic key event is flagged.
    /// </summary>
    private bool IsStart = true, IsCanceled = false;
    private PostAction PreviousSelectionMode = PostAction.PickObjectSelection;

    /// <summary>
    /// Each entry ties a link instance id and a linked element id to the host DirectShape copied
    /// from it. Lookups by link and element reuse an existing copy, and lookups by shape id restore
    /// the link reference.
    /// </summary>
    private List<(ElementId baseLinkedElementId, ElementId linkedElementId, ElementId directShapeId)> _directShapesCorrelations = new List<(ElementId baseLinkedElementId, ElementId linkedElementId, ElementId directShapeId)>();
    /// <summary>
    /// Taken from the options at construction and not changed when BeforeStart switches the options
    /// to PointOnElement, so PickRectangleElement tests the type the caller asked for.
    /// </summary>
    private ObjectType ObjectType = ObjectType.Element;

    /// <summary>
    /// Kept current through ViewActivating so that the view can be activated again after a
    /// rollback.
    /// </summary>
    private View ActiveView;

    public MultiPickWizard(Document document, PickProcessorOptions pickProcessorOptions, PickProcessor pickProcessor)
    {
        Doc = document;
        UIDoc = new UIDocument(document);
        // Null options fall back to defaults; the ViewActivating subscription made here is removed
        // by Start in its finally block or in its catch.
        PickProcessorOptions = pickProcessorOptions == null ? new PickProcessorOptions() : pickProcessorOptions;
        ObjectType = PickProcessorOptions.ObjectType;
        Processor = pickProcessor;
        Highlighter = new PickHighlighter(Doc, PickProcessorOptions);
        UIDoc.Application.ViewActivating += UIApplication_ViewActivating;
    }
    #endregion
    #region Public methods
    /// <summary>
    /// Get the highlighted Element
    /// </summary>
    public Element GetHighlightedElement() => Highlighter?.CurrentElement;

    /// <summary>
    /// Set the highlighted Element
    /// </summary>
    /// <param name="value">Element</param>
    public void SetHighlightedElement(Element value)
    {
        // On the first call PreviousElement is empty and takes the new value, so no change is
        // detected; later calls shift the old current element into PreviousElement.
        if (Highlighter?.PreviousElement is null)
        {
            Highlighter.PreviousElement = value;
        }
        else
        {
            Highlighter.PreviousElement = Highlighter.CurrentElement;
        }
        Highlighter.CurrentElement = value;
        // A change counts only when both elements are still valid and their ids differ. For
        // example, moving from id 10 to id 12 is a change, while staying on id 10 is not.
        bool highlightChanged = Highlighter?.CurrentElement?.IsValidObject == true
            && Highlighter?.PreviousElement?.IsValidObject == true
            && !Highlighter.CurrentElement.Id.Equals(Highlighter.PreviousElement.Id);
        if (highlightChanged)
        {
            // When the newly highlighted element is not among the highlighter's current elements,
            // the highlighter's selection is reset.
            bool isSelected = Highlighter?.GetCurrentElements()?.Any(s => s.Id.Equals(value.Id)) == true;
            if (!isSelected)
            {
                Highlighter?.ResetSelection();
            }
        }
    }

    /// <summary>
    /// Get the highlighter of the picked elements
    /// </summary>
    public PickHighlighter GetHighlighter() => Highlighter;

    /// <summary>
    /// Get the current pick state
    /// </summary>
    public ActivationMode GetPickState() => PickState;

    /// <summary>
    /// Set the next selection mode
    /// </summary>
    /// <param name="value">Selection mode</param>
    public void SetSelectionMode(PostAction value)
    {
        CurrentSelectionMode = value;
    }

    /// <summary>
    /// Get the selection options
    /// </summary>
    public PickProcessorOptions GetPickProcessorOptions() => PickProcessorOptions;

    /// <summary>
    /// Get the correlations between linked elements and their direct shape copies
    /// </summary>
    public List<(ElementId baseLinkedElementId, ElementId linkedElementId, ElementId directShapeId)> GetDirectShapesCorrelations() => _directShapesCorrelations;

    /// <summary>
    /// Whether the selection was canceled
    /// </summary>
    public bool GetIsCanceled() => IsCanceled;

    /// <summary>
    /// Get the last used selection mode
    /// </summary>
    public PostAction GetPreviousSelectionMode() => PreviousSelectionMode;

    /// <summary>
    /// Start of object/collection selection process
    /// </summary>
    /// <param name="references">Using references or entity collection reselect</param>
    public void Start(IEnumerable<Reference> references = null)
    {
        try
        {
            // Hooks go in before the loop begins and come out in the finally block below, also
            // when BeforeStart throws.
            HookService = new WindowHookService(this);
            HookService?.InstallHook();

            if (PickProcessorOptions?.IteratingOverElementsByTab == true)
            {
                HookInstaller = new WindowHookInstaller(this);
                HookInstaller?.InstallHook();
            }

            // The highlighter draws picked curves through its direct-context server, which exists
            // with sub-transactions only.
            if (PickProcessorOptions?.UseSubTransactions == true)
            {
                Highlighter?.Resume();
            }

            RectangleSelector = new ViewRectangleSelector(Doc, this);
            // The loop state is reset here, so a wizard whose earlier session ended with IsStart
            // false can run again.
            IsStart = true;
            CurrentSelectionMode = PostAction.PickObjectSelection;
            PickState = ActivationMode.CloseWizard;
            TransactionWrapper transaction = new TransactionWrapper(Doc, WPObRes.pickElsCategoryType, PickProcessorOptions.UseSubTransactions);

            // This reduces to group mode or a document that is not yet modifiable; a modifiable
            // document means a transaction is already open.
            bool startTransaction = transaction.IsTransactionGroup() || (!transaction.IsTransactionGroup() && !Doc.IsModifiable);
            if (startTransaction)
            {
                transaction.Start();
            }

            // Colors are read from the document before styles are built from them; both are static
            // members of PickHighlighter.
            PickHighlighter.StyleColors = HighlightHelper.GetHighlightSettings(Doc);
            PickHighlighter.InitializeStyles(Doc, PickProcessorOptions);
            // Cleared for each session, so PickElement never reuses a DirectShape recorded in an
            // earlier run.
            _directShapesCorrelations = new List<(ElementId baseLinkedElementId, ElementId linkedElementId, ElementId directShapeId)>();
            PickResults = new List<SelectedElement>();
            // Captured before any pick, so the rollback branch has a view to restore even if
            // ViewActivating never fires.
            ActiveView = UIDoc?.ActiveGraphicalView;
            try
            {
                BeforeStart(references);
            }
            finally
            {
                // Runs even when BeforeStart throws, so hooks and the event subscription do not
                // outlive the session; a failing unsubscribe is ignored.
                HookService?.RemoveHook();
                HookInstaller?.UninstallHook();
                Highlighter?.ClearPickedItems();
                Highlighter?.Shutdown();
                Highlighter?.Suspend();

                try { UIDoc.Application.ViewActivating -= UIApplication_ViewActivating; } catch (Exception) { }
            }
            // The view recorded before the rollback is activated again once the changes made
            // during the session are discarded.
            if (PickProcessorOptions?.RollbackChangesAfterSelection == true)
            {
                ViewState viewState = null;
                if (ActiveView?.IsValidObject == true)
                {
                    viewState = new ViewState();
                    viewState.SetActiveView(UIDoc, ActiveView);
                }

                transaction.RollBack();
                viewState?.SetActiveView();
            }
            else
            {
                transaction.CommitOrAssimilate();
            }
        }
        catch
        {
            // Any failure in setup, the loop or the commit only releases the hooks and the event
            // subscription; the exception is swallowed.
            HookService?.RemoveHook();
            HookInstaller?.UninstallHook();
            try { UIDoc.Application.ViewActivating -= UIApplication_ViewActivating; } catch (Exception) { }
        }
    }

    /// <summary>
    /// End of selection
    /// </summary>
    public void Finish()
    {
        // The flag is set before the key event, so the exception in the pending pick is not
        // counted as a user cancel and the loop runs again with whatever mode SetSelectionMode
        // set.
        WizardPickObjectOptions.IsEscProgrammatically = true;
        InputState.SendKeyEvent(1, 1);
    }
    #endregion
    #region Private methods
    private void UIApplication_ViewActivating(object sender, ViewActivatingEventArgs eventArgs) => ActiveView = eventArgs.CurrentActiveView;

    /// <summary>
    /// preparing before the start of the sampling process
    /// </summary>
    /// <param name="references">Using references</param>
    private void BeforeStart(IEnumerable<Reference> references = null)
    {
        try
        {
            // Preselected references are resolved first. A reference into a link is replaced by a
            // DirectShape copy placed with the link's total transform and recorded in the
            // correlations.
            List<Reference> results = references == null ? new List<Reference>() : references.ToList();
            List<Element> elements = new List<Element>();

            foreach (Reference reference in results)
            {
                if (!reference.LinkedElementId.Equals(ElementId.InvalidElementId))
                {
                    RevitLinkInstance link = Doc.GetElement(reference) as RevitLinkInstance;
                    Document linkDoc = link.GetLinkDocument();
                    Element linkedElement = linkDoc.GetElement(reference.LinkedElementId);
                    DirectShape directShape = DirectShapeBuilder.CreateTransformedShape(Doc, linkedElement, link.GetTotalTransform(), PickProcessorOptions.UseSubTransactions);

                    if (directShape?.IsValidObject == true)
                    {
                        _directShapesCorrelations?.Add((link.Id, linkedElement.Id, directShape.Id));
                        elements.Add(directShape);
                    }
                }
                else
                {
                    Element element = Doc.GetElement(reference);
                    if (element?.IsValidObject == true)
                    {
                        elements.Add(element);
                    }
                }
            }

            // The initial set is highlighted as a plain pick and reported once to the processor
            // with the original references.
            Highlighter?.ProcessPick(elements.Select(s => new SelectedElement(s, null)).ToList(), PickMode.Simple);
            Processor?.FinishAction(results);
        }
        catch { }


        // The caller's pick filter is wrapped in LinkAwareSelectionFilter; PickElement later uses
        // the wrapper's link document and current link.
        if (PickProcessorOptions.UseLinks)
        {
            PickProcessorOptions.ObjectType = ObjectType.PointOnElement;
        }
        PickProcessorOptions.PickObjectSelectionFilter = new LinkAwareSelectionFilter(Doc, this, PickProcessorOptions.PickObjectSelectionFilter);

        // Each turn runs one pick; on the first false, the items with an element become the
        // session result.
        do
        {
            if (QuaryInspection())
            {
                continue;
            }
            else
            {
                PickResults = Highlighter?.GetPickedItems().Where(w => w.element is not null).ToList();
                break;
            }
        }
        while (true);
    }

    /// <summary>
    /// Returns true when a pick was run and the loop should continue. Returns false when IsStart is
    /// already cleared, or when the mode is Exit, which also clears IsStart.
    /// </summary>
    private bool QuaryInspection()
    {
        bool isInspection = IsStart is false;
        if (isInspection)
        {
            return false;
        }
        else
        {
            switch (CurrentSelectionMode)
            {
                case PostAction.PickObjectSelection:
                    // Pending modifier flags are cleared before each single pick, so flags left
                    // from an earlier turn do not apply to this one.
                    HookService.firstCommandPending = false;
                    HookService.secondCommandPending = false;
                    PickObjectSelection();
                    break;
                case PostAction.RectangleSelection:
                    PickRectangleSelection();
                    break;
                case PostAction.Exit:
                    IsStart = false;
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Select the item through the clicked item
    /// </summary>
    private void PickObjectSelection()
    {
        try
        {
            // Cleared before the blocking pick, so only a Finish during this pick marks the
            // resulting exception as programmatic.
            WizardPickObjectOptions.IsEscProgrammatically = false;
            PickState = ActivationMode.SelectObject;
            SelectedElement pickResult = PickElement();
            PickState = ActivationMode.CloseWizard;

            // An empty or invalid pick keeps single-pick mode and returns, so the loop prompts
            // again.
            if (pickResult?.element?.IsValidObject != true)
            {
                CurrentSelectionMode = PostAction.PickObjectSelection;
                return;
            }
            // Modifier keys are read after the click has been made.
            SetConnection();
            RevitTransaction transaction = new RevitTransaction(Doc, WPObRes.pickObject, PickProcessorOptions.UseSubTransactions);
            // Equivalent to not being in transaction mode, or no transaction being open on the
            // document.
            bool startTransaction = !transaction.IsTransactionMode() || (transaction.IsTransactionMode() && !Doc.IsModifiable);
            if (startTransaction)
            {
                transaction.Start();
            }
            List<SelectedElement> pickResults = new List<SelectedElement>() { pickResult };
            // With tab iteration on, a picked curve element, or a DirectShape when DirectShape
            // curve iteration is on, is replaced by the highlighter's valid current elements; the
            // picked element alone is used when there are none.
            if (PickProcessorOptions?.IteratingOverElementsByTab == true && ((PickProcessorOptions?.UseDirectShapeCurvesIterating == false && pickResult.element.Location is LocationCurve) || (PickProcessorOptions?.UseDirectShapeCurvesIterating == true && pickResult.element is DirectShape)))
            {
                IList<Element> elements = Highlighter?.GetCurrentElements().Where(w => w.IsValidObject).ToList();
                if (!CollectionHelper.HasItems(elements))
                {
                    elements = new List<Element>() { pickResult.element };
                }
                pickResults = elements.Select(s => new SelectedElement(s, null)).ToList();
            }

            Highlighter?.ProcessPick(pickResults, CurrentClickType);
            if (transaction.HasStarted())
            {
                transaction.Commit();
            }

            CurrentSelectionMode = PostAction.PickObjectSelection;

            // pickResults always holds at least one element here, so both the always-close and the
            // close-if-selected settings end the session after this pick.
            bool close = PickProcessorOptions.CloseAfterPickObjectSelection.Equals(ActionAfterSelection.CloseAfterSelection)
                || (PickProcessorOptions.CloseAfterPickObjectSelection.Equals(ActionAfterSelection.CloseAfterSelectionIfThereAreSelectedElements)
                && CollectionHelper.HasItems(pickResults));

            if (close)
            {
                IsStart = false;
                return;
            }

            // When the session continues, the processor receives every item picked so far,
            // converted to references.
            Processor?.FinishAction(PrepareResults(Highlighter?.GetPickedItems()));
        }
        catch (Exception)
        {
            // Without the programmatic flag, for example after the user presses Escape and Revit
            // cancels the pick, the session ends as canceled; with it, the loop keeps running.
            if (!WizardPickObjectOptions.IsEscProgrammatically)
            {
                IsStart = false;
                IsCanceled = true;
                return;
            }
            PickState = ActivationMode.CloseWizard;
        }
    }

    /// <summary>
    /// Select the item by rectangle
    /// </summary>
    private void PickRectangleSelection()
    {
        try
        {
            PickState = ActivationMode.RectangleSelection;
            // Only elements that are still valid after the rectangle pick are kept.
            IList<Element> collectionElements = PickRectangle(PickProcessorOptions).Where(w => w.IsValidObject).ToList();
            PickState = ActivationMode.CloseWizard;
            SetConnection();

            // For Shift or Shift+Ctrl, the Revit result is discarded and the elements are gathered
            // again by RectangleSelector from the corner points recorded by the hook.
            if (CurrentClickType.Equals(PickMode.Shift) || CurrentClickType.Equals(PickMode.ShiftCtrl))
            {
                (System.Windows.Point, System.Windows.Point) corners = HookService.GetSelectionCorners();
                collectionElements = RectangleSelector?.SelectElementsInRectangle(corners).ToList();
            }

            List<SelectedElement> pickResults = collectionElements.Select(s => new SelectedElement(s, null)).ToList();

            RevitTransaction transaction = new RevitTransaction(Doc, WPObRes.pickRectangle, PickProcessorOptions.UseSubTransactions);
            bool startTransaction = !transaction.IsTransactionMode() || (transaction.IsTransactionMode() && !Doc.IsModifiable);
            if (startTransaction)
            {
                transaction.Start();
            }
            Highlighter?.ProcessPick(pickResults, CurrentClickType);
            if (transaction.HasStarted())
            {
                transaction.Commit();
            }

            CurrentSelectionMode = PostAction.PickObjectSelection;

            // Unlike a single pick, a rectangle can come back empty, so with the close-if-selected
            // setting an empty rectangle keeps the session open.
            bool close = PickProcessorOptions.CloseAfterRectangleSelection.Equals(ActionAfterSelection.CloseAfterSelection)
                || (PickProcessorOptions.CloseAfterRectangleSelection.Equals(ActionAfterSelection.CloseAfterSelectionIfThereAreSelectedElements)
                && CollectionHelper.HasItems(pickResults));

            if (close)
            {
                IsStart = false;
                WizardPickObjectOptions.IsEscProgrammatically = false;
                return;
            }

            Processor?.FinishAction(PrepareResults(Highlighter?.GetPickedItems()));
        }
        catch (Exception)
        {
            // Any failure, including a canceled rectangle, returns to single-object picking
            // instead of ending the session.
            PickState = ActivationMode.CloseWizard;
            CurrentSelectionMode = PostAction.PickObjectSelection;
        }
    }

    /// <summary>
    /// Getting the click type
    /// </summary>
    private void SetConnection()
    {
        // Combines the keyboard state with the hook's pending flags: secondCommandPending forces
        // Ctrl and firstCommandPending forces Shift, and a key event is sent for each forced key.
        // For example, Ctrl not held but secondCommandPending set, with Shift held, gives
        // ShiftCtrl.
        bool ctrl = InputState.IsControlPressed();
        bool shift;

        if (HookService.secondCommandPending)
        {
            ctrl = true;
            InputState.SendKeyEvent(InputState.ControlKey, 0, InputState.KeyEventFlag, 0);
        }

        shift = InputState.IsShiftPressed();
        if (HookService.firstCommandPending)
        {
            shift = true;
            InputState.SendKeyEvent(InputState.ShiftKey, 0, InputState.KeyEventFlag, 0);
        }

        // The four branches cover every combination, so CurrentClickType is always replaced.
        if (!ctrl && !shift)
        {
            CurrentClickType = PickMode.Simple;
        }

        else if (ctrl && !shift)
        {
            CurrentClickType = PickMode.Ctrl;
        }

        else if (!ctrl && shift)
        {
            CurrentClickType = PickMode.Shift;
        }
        else if (ctrl && shift)
        {
            CurrentClickType = PickMode.ShiftCtrl;
        }
    }

    /// <summary>
    /// Select an item
    /// </summary>
    /// <returns>Сollected item</returns>
    private SelectedElement PickElement()
    {
        Reference reference;
        // Recorded before the prompt, so GetPreviousSelectionMode reports a single pick even when
        // the pick is canceled.
        PreviousSelectionMode = PostAction.PickObjectSelection;
        string promptPickObject = PickProcessorOptions?.PromptPickObject;
        ISelectionFilter selectionFilter = PickProcessorOptions?.PickObjectSelectionFilter;
        ObjectType objectType = PickProcessorOptions == null ? ObjectType.Element : PickProcessorOptions.ObjectType;
        if (UIDoc != null)
        {
            RevitExtensions.ActivateSupportedView(UIDoc);
        }
        reference = null;

        // The four overloads cover a prompt and a filter being present or absent; a blank or
        // whitespace prompt counts as absent.
        if (string.IsNullOrWhiteSpace(promptPickObject))
        {
            if (selectionFilter == null)
            {
                reference = UIDoc?.Selection?.PickObject(objectType);
            }
            else
            {
                reference = UIDoc?.Selection?.PickObject(objectType, selectionFilter);
            }
        }
        else
        {
            if (selectionFilter == null)
            {
                reference = UIDoc?.Selection?.PickObject(objectType, promptPickObject);
            }
            else
            {
                reference = UIDoc?.Selection?.PickObject(objectType, selectionFilter, promptPickObject);
            }
        }
        // The link branch needs links enabled and the link-aware wrapper set by BeforeStart as the
        // filter; picks into host elements are resolved in the host document.
        if (PickProcessorOptions.UseLinks && reference?.LinkedElementId?.Equals(ElementId.InvalidElementId) != true && PickProcessorOptions.PickObjectSelectionFilter is LinkAwareSelectionFilter linkFilter)
        {
            Element element = linkFilter.LinkDocument?.GetElement(reference.LinkedElementId);
            if (element?.IsValidObject is not true)
            {
                return null;
            }
            DirectShape directShape = null;
            (ElementId baseLinkedElementId, ElementId linkedElementId, ElementId directShapeId)? correlation = _directShapesCorrelations?.FirstOrDefault(f => f.baseLinkedElementId == linkFilter.CurrentLink.Id && f.linkedElementId == element.Id);
            ElementId directShapeId = correlation?.directShapeId;

            if (directShapeId is null)
            {
                directShape = DirectShapeBuilder.CreateTransformedShape(Doc, element, linkFilter.CurrentLink.GetTotalTransform(), PickProcessorOptions.UseSubTransactions);
                if (directShape?.IsValidObject == true)
                {
                    _directShapesCorrelations?.Add((linkFilter.CurrentLink.Id, element.Id, directShape.Id));
                }
            }
            else
            {
                directShape = (DirectShape)Doc.GetElement(directShapeId);
            }
            if (directShape?.IsValidObject == true)
            {
                // The SelectedElement stores the host copy together with the linked element's id.
                return new SelectedElement(directShape, element.Id) { reference = PickRectangleElement(reference) };
            }
            return null;
        }
        else
        {
            Element element = Doc.GetElement(reference);
            return element?.IsValidObject == true ? new SelectedElement(element, null) { reference = PickRectangleElement(reference) } : null;
        }
    }
    /// <summary>
    /// Keeps the picked reference only when the constructor-time object type is Edge or Face;
    /// otherwise it returns null, and PrepareResults builds a whole-element reference.
    /// </summary>
    private Reference PickRectangleElement(Reference reference)
    {
        bool isRightType = ObjectType.Equals(ObjectType.Edge) || ObjectType.Equals(ObjectType.Face);
        return isRightType ? reference : null;
    }
    /// <summary>
    /// Pick by rectangle
    /// </summary>
    private IList<Element> PickRectangle(PickProcessorOptions pickProcessorOptions)
    {
        // Recorded before the prompt; overloads are chosen the same way as in PickElement.
        PreviousSelectionMode = PostAction.RectangleSelection;
        string promptPickRectangle = pickProcessorOptions?.PromptPickRectangle;
        ISelectionFilter selectionRectangleFilter = pickProcessorOptions?.RectangleSelectionFilter;
        IList<Element> elements = new List<Element>();

        if (string.IsNullOrWhiteSpace(promptPickRectangle))
        {
            if (selectionRectangleFilter == null)
            {
                elements = UIDoc?.Selection?.PickElementsByRectangle();
            }
            else
            {
                elements = UIDoc?.Selection?.PickElementsByRectangle(selectionRectangleFilter);
            }
        }
        else
        {
            if (selectionRectangleFilter == null)
            {
                elements = UIDoc?.Selection?.PickElementsByRectangle(promptPickRectangle);
            }
            else
            {
                elements = UIDoc?.Selection?.PickElementsByRectangle(selectionRectangleFilter, promptPickRectangle);
            }
        }
        return elements;
    }

    /// <summary>
    /// Preparing PickedObjectsResults
    /// </summary>
    /// <returns>Collected PickedObjectsResults</returns>
    public List<Reference> PrepareResults() => PrepareResults(PickResults);

    /// <summary>
    /// Preparing PickedObjectsResults
    /// </summary>
    /// <param name="pickResults">PickResult collection</param>
    /// <returns>Collected PickedObjectsResults</returns>
    private List<Reference> PrepareResults(List<SelectedElement> pickResults)
    {
        // A null input gives an empty list.
        List<Reference> results = new List<Reference>();
        if (pickResults is null)
        {
            return results;
        }
        // Any exception stops the conversion and returns the references gathered so far.
        try
        {
            foreach (SelectedElement pickResult in pickResults)
            {
                // Looks the pick up by host id among the DirectShape copies; a miss yields the
                // default tuple with null ids, so the host branch runs.
                ValueTuple<ElementId, ElementId, ElementId> parents = _directShapesCorrelations.FirstOrDefault(f => f.Item3 == pickResult.element.Id);
                if (parents.Item2 is not null)
                {
                    RevitLinkInstance link = Doc.GetElement(parents.Item1) as RevitLinkInstance;

                    Document linkDoc = link?.GetLinkDocument();
                    Element linkedElement = linkDoc?.GetElement(parents.Item2);
                    if (linkedElement?.IsValidObject != true)
                    {
                        // Copies whose link instance or linked element no longer resolves are
                        // skipped.
                        continue;
                    }
                    // A reference to the linked element is rebuilt and turned into a link
                    // reference through the link instance, so the caller gets the element in the
                    // link rather than the host copy.
                    Reference reference = new Reference(linkedElement); reference = reference.CreateLinkReference(link);

                    // A stored edge or face reference takes precedence over the rebuilt element
                    // reference.
                    if (pickResult.reference is not null)
                    {
                        results.Add(pickResult.reference);
                    }
                    else
                    {
                        results.Add(reference);
                    }
                }
                else
                {
                    if (pickResult.reference is not null)
                    {
                        results.Add(pickResult.reference);
                    }
                    else
                    {
                        results.Add(new Reference(pickResult.element));
                    }
                }
            }
        }
        catch { }

        return results;
    }
    #endregion
}
