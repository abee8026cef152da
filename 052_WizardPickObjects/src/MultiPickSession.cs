/*
 * Runs a looping Revit selection session in which the user keeps picking single elements or
 * dragging rectangles, while a highlighter accumulates the picks and a callback receives the
 * running result. PickObjects installs mouse and keyboard hooks and opens a transaction wrapper.
 * It then seeds the highlighter with preselected references and spins DoWork, which dispatches on
 * postAction to PickObjectSelection or RectangleSelection until isRunning is cleared. Elements
 * picked from linked models are copied into the host document as transformed DirectShapes.
 * linkedInformation maps each copy back to its link instance and linked element, so
 * GetOutputReferences can return link references instead of the copies. When the loop ends, hooks
 * are removed, highlighting is shut down, and the transaction is either rolled back, restoring the
 * active view, or committed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using WizardPickObjects.MultiPickObject;
using WizardPickObjects.MultiPickObject.Entities;

sealed class MultiPickSession : ApplicationHost
{
    readonly Document document;
    readonly UIDocument uiDocument;
    readonly PickHighlighter highlighter;
    /// <summary>
    /// Created anew on each PickObjects run; RectangleSelection uses it to reselect elements from
    /// the hook's recorded corners.
    /// </summary>
    ViewRectangleSelector rectangleSelector;
    WindowHookService hookService;
    /// <summary>
    /// Installed only when Tab iteration over elements is enabled.
    /// </summary>
    WindowHookInstaller hookInstaller;
    readonly PickProcessorOptions options;
    readonly PickProcessor pickProcessor;
    /// <summary>
    /// Kept current by the ViewActivating handler so the view can be restored after a rollback.
    /// </summary>
    View activeView;
    /// <summary>
    /// Filled once when the selection loop ends; the public GetOutputReferences reads it, so it is
    /// empty until then.
    /// </summary>
    List<SelectedElement> selectedElements = new List<SelectedElement>();
    /// <summary>
    /// Says which Revit prompt is waiting; it is set just before each prompt call and cleared after
    /// it or in the catch blocks.
    /// </summary>
    ActivationMode activationMode = ActivationMode.None;
    /// <summary>
    /// The next step DoWork performs; each completed selection resets it to PickObjectSelection,
    /// and SetPostAction is the only public way to change it.
    /// </summary>
    PostAction postAction = PostAction.PickObjectSelection;
    /// <summary>
    /// Decides how the highlighter merges a new pick with earlier ones; ShiftSubEvent derives it
    /// from the modifier keys.
    /// </summary>
    PickMode pickMode = PickMode.None;
    bool isRunning = true;
    bool closedByEsc = false;
    /// <summary>
    /// Records which kind of prompt was started last, as set at the top of PickObject and
    /// PickRectangleArea.
    /// </summary>
    PostAction lastPostAction = PostAction.PickObjectSelection;
    /// <summary>
    /// One entry per linked element copied into the host: the link instance, the element's id
    /// inside the link, and the host DirectShape standing in for it.
    /// </summary>
    List<(ElementId LinkInstanceId, ElementId LinkedElementId, ElementId DirectShapeId)> linkedInformation = new List<(ElementId LinkInstanceId, ElementId LinkedElementId, ElementId DirectShapeId)>();

    /// <summary>
    /// Captured once from options; GetPickObjectReferece reads this copy, so switching
    /// options.ObjectType to PointOnElement for links does not change which references are kept.
    /// </summary>
    ObjectType objectType = ObjectType.Element;

    /// <summary>
    /// An object for selecting the element.
    /// </summary>
    /// <param name="doc">A <see cref="Document"/> object representing the active document of Autodesk Revit.</param>
    /// <param name="pickProcessorOptions">An object containing options related to the handling of selected objects.</param>
    /// <param name="pickProcessor">An object that facilitates the processing of a list of picked objects.</param>
    public MultiPickSession(Document doc, PickProcessorOptions pickProcessorOptions, PickProcessor pickProcessor)
    {
        document = doc;
        uiDocument = new UIDocument(doc);
        // A null options argument becomes defaults, because later code dereferences options
        // without null checks.
        options = pickProcessorOptions ?? new PickProcessorOptions();
        objectType = options.ObjectType;

        this.pickProcessor = pickProcessor;
        highlighter = new PickHighlighter(document, options);

        // Unsubscribed at the end of PickObjects, in both the normal and the failure path.
        uiDocument.Application.ViewActivating += this.ActiveViewHasBeenChanged;
    }

    /// <inheritdoc/>
    public Element GetLastSelectedElement()
    {
        return highlighter?.CurrentElement;
    }

    /// <inheritdoc/>
    public void SetLastSelectedElement(Element value)
    {
        // On the first call both slots take value; after that the old current shifts into
        // previous. Calls with A then B leave previous A and current A, then previous A and
        // current B.
        if (highlighter?.PreviousElement is null)
        {
            highlighter.PreviousElement = value;
        }
        else
        {
            highlighter.PreviousElement = highlighter.CurrentElement;
        }

        highlighter.CurrentElement = value;

        // The highlighter selection is reset only when the element really changed: both elements
        // are valid and their ids differ.
        if (highlighter?.CurrentElement?.IsValidObject == true
            && highlighter?.PreviousElement?.IsValidObject == true
            && !highlighter.CurrentElement.Id.Equals(highlighter.PreviousElement.Id))
        {
            // If the new element is already among the highlighter's current elements, the existing
            // selection is kept.
            if (highlighter?.GetCurrentElements()?.Any(x => x == value) == true)
            {
                return;
            }

            highlighter?.ResetSelection();
        }
    }

    /// <inheritdoc/>
    public PickHighlighter GetElementSelector()
    {
        return highlighter;
    }

    /// <inheritdoc/>
    public ActivationMode GetPromptPickObjectStatus()
    {
        return activationMode;
    }

    /// <inheritdoc/>
    public void SetPostAction(PostAction value)
    {
        postAction = value;
    }

    /// <inheritdoc/>
    public PickProcessorOptions GetPickProcessorOptions()
    {
        return options;
    }

    /// <inheritdoc/>
    public List<(ElementId LinkInstanceId, ElementId LinkedElementId, ElementId DirectShapeId)> GetLinkedInformation()
    {
        return linkedInformation;
    }

    /// <inheritdoc/>
    public bool GetHasClosedByEsc()
    {
        return closedByEsc;
    }

    /// <inheritdoc/>
    public PostAction GetHasClosedPostAction()
    {
        return lastPostAction;
    }

    void ActiveViewHasBeenChanged(object sender, ViewActivatingEventArgs e)
    {
        activeView = e.CurrentActiveView;
    }

    /// <summary>
    /// Iterates a list to select elements.
    /// </summary>
    /// <param name="preSelectedElements">Already selected elements.</param>
    public void PickObjects(IEnumerable<Reference> preSelectedElements = null)
    {
        // Any exception from setup or from the transaction handling lands in the outer catch. That
        // catch removes the hooks and the event handler and swallows the error.
        try
        {
            //Mouse and KeyBoard events
            hookService = new WindowHookService(this);
            // Installed before any prompt opens, so input made during Revit's pick prompts reaches
            // the hook.
            hookService?.InstallHook();

            if (options?.IteratingOverElementsByTab == true)
            {
                this.hookInstaller = new WindowHookInstaller(this);
                hookInstaller?.InstallHook();
            }

            if (options?.UseSubTransactions == true)
            {
                highlighter?.Resume();
            }

            rectangleSelector = new ViewRectangleSelector(document, this);

            // Resetting the loop state lets the same session object run PickObjects again.
            isRunning = true;
            postAction = PostAction.PickObjectSelection;
            activationMode = ActivationMode.None;

            var transaction_ = new TransactionWrapper(document, ResourceStrings.GetString(1868169119), options.UseSubTransactions);

            // This reduces to starting when the wrapper is a group or the document is not already
            // modifiable; an open outer transaction is reused otherwise.
            if (transaction_.IsTransactionGroup() || (!transaction_.IsTransactionGroup() && document.IsModifiable == false))
            {
                transaction_.Start();
            }

            // Static Parameters
            PickHighlighter.StyleColors = HighlightHelper.GetHighlightSettings(document);
            PickHighlighter.InitializeStyles(document, options);

            // Fresh lists keep link mappings and picks from an earlier run out of this one.
            this.linkedInformation = new List<(ElementId LinkInstanceId, ElementId LinkedElementId, ElementId DirectShapeId)>();
            this.selectedElements = new List<SelectedElement>();

            activeView = uiDocument?.ActiveGraphicalView;

            try
            {
                // Blocks here for the whole interactive loop, until the user finishes or escapes.
                GetElementSelector(preSelectedElements);
            }
            finally
            {
                //Mouse and KeyBoard events
                hookService?.RemoveHook();
                // The finally block runs whether the loop ends normally or throws, so the hooks
                // and highlighting never outlive the session.
                hookInstaller?.UninstallHook();

                highlighter?.ClearPickedItems();
                highlighter?.Shutdown();
                highlighter?.Suspend();

                // A failure while unsubscribing must not stop the commit or rollback below.
                try
                {
                    uiDocument.Application.ViewActivating -= this.ActiveViewHasBeenChanged;
                }
                catch (Exception)
                {
                }
            }

            // A rollback discards the document changes made inside the wrapper. The active view is
            // captured first and restored afterwards, but only if it is still a valid object.
            if (options?.RollbackChangesAfterSelection == true)
            {
                ViewState wizardActiveView_ = null;

                if (activeView?.IsValidObject == true)
                {
                    wizardActiveView_ = new ViewState();
                    wizardActiveView_.SaveWizardActiveView(uiDocument, activeView);
                }

                transaction_.RollBack();
                wizardActiveView_?.RestoreWizardActiveView();
            }
            else
            {
                transaction_.CommitOrAssimilate();
            }
        }
        catch
        {
            hookService?.RemoveHook();
            hookInstaller?.UninstallHook();

            try
            {
                uiDocument.Application.ViewActivating -= this.ActiveViewHasBeenChanged;
            }
            catch (Exception)
            {
            }
        }
    }

    /// <inheritdoc/>
    public void SetWizardPickObjectOptions()
    {
        WizardPickObjectOptions.IsCancelRequested = true;
        InputState.SimulateInput(1, 1);
    }

    /// <summary>
    /// Seeds the highlighter with the caller's preselection, prepares link-aware filtering, runs
    /// the loop, and finally stores the picked set.
    /// </summary>
    void GetElementSelector(IEnumerable<Reference> preSelectedElements)
    {
        try
        {
            // A null preselection becomes an empty list, so the callback below still receives a
            // list.
            var preSelectedReferences_ = preSelectedElements == null ? new List<Reference>() : preSelectedElements.ToList();

            var stagingElements_ = new List<Element>();

            foreach (Reference preSelectedReference in preSelectedReferences_)
            {
                // A reference into a linked model is copied into the host as a DirectShape using
                // the link's total transform, and the mapping is recorded so output can point back
                // at the linked element.
                if (!preSelectedReference.LinkedElementId.Equals(ElementId.InvalidElementId))
                {
                    var linkInstance_ = document.GetElement(preSelectedReference) as RevitLinkInstance;

                    var linkDoc_ = linkInstance_.GetLinkDocument();
                    var element_ = linkDoc_.GetElement(preSelectedReference.LinkedElementId);
                    var directShape_ = DirectShapeBuilder.CreateTransformedShape(document, element_, linkInstance_.GetTotalTransform(), options.UseSubTransactions);

                    if (directShape_?.IsValidObject == true)
                    {
                        linkedInformation?.Add((LinkInstanceId: linkInstance_.Id, LinkedElementId: element_.Id, DirectShapeId: directShape_.Id));

                        stagingElements_.Add(directShape_);
                    }
                }
                else
                {
                    var element_ = document.GetElement(preSelectedReference);

                    if (element_?.IsValidObject == true)
                    {
                        stagingElements_.Add(element_);
                    }
                }
            }

            // The seeds go in with PickMode.None, unlike later picks, whose mode comes from the
            // keys.
            highlighter?.ProcessPick(stagingElements_.Select(element_ => new SelectedElement(element_, null)).ToList(), PickMode.None);

            // The callback receives the original preselected references, not the DirectShape
            // copies.
            pickProcessor?.Invoke(preSelectedReferences_);
        }
        catch
        { }

        if (options.UseLinks)
        {
            options.ObjectType = ObjectType.PointOnElement;
        }

        // Wraps whatever filter the caller supplied, together with this session; PickObject relies
        // on this type to resolve linked elements.
        options.PickObjectSelectionFilter = new LinkAwareSelectionFilter(document, this, options.PickObjectSelectionFilter);

        // Loop, until user have seleted all entities.
        while (this.DoWork())
        {
        }

        // The highlighter's final picked items become selectedElements for GetOutputReferences.
        this.selectedElements = highlighter?.GetPickedItems().Where(element_ => element_.element.Id.Equals(null) == false).ToList();
    }

    /// <summary>
    /// Performs one prompt per call and returns false once the session should stop, ending the
    /// while loop above.
    /// </summary>
    bool DoWork()
    {
        // Check condition.
        if (!isRunning)
        {
            return false;
        }
        else
        {
            switch (postAction)
            {
                case PostAction.PickObjectSelection:
                    // The hook's pending-command flags are cleared before each single pick, so
                    // ShiftSubEvent sees only commands raised during this prompt.
                    hookService.firstCommandPending = false;
                    hookService.secondCommandPending = false;

                    PickObjectSelection();
                    break;

                case PostAction.RectangleSelection:
                    RectangleSelection();
                    break;

                // Exit also clears isRunning, so later calls stop at the first check.
                case PostAction.Exit:
                    this.isRunning = false;
                    return false;
            }
        }

        return true;
    }

    void PickObjectSelection()
    {
        try
        {
            // Cleared so the catch can tell a user escape from a cancellation the code set up
            // itself.
            WizardPickObjectOptions.IsEscProgrammatically = false;

            activationMode = ActivationMode.PickingObject;

            var foundEntity_ = PickObject();

            activationMode = ActivationMode.None;

            // An empty or invalid pick simply prompts again.
            if (foundEntity_?.element?.IsValidObject != true)
            {
                this.postAction = PostAction.PickObjectSelection;
                return;
            }

            // ShiftSubEvent releases any pending modifier keys. The pickMode it computes is
            // replaced on the next line, and only the Tab-iteration branch below can change it
            // again.
            this.ShiftSubEvent();

            this.pickMode = PickMode.Bypickobject;

            var transaction_ = new RevitTransaction(document, ResourceStrings.GetString(1868169094), options.UseSubTransactions);

            // Starts only when not in transaction mode or when the document is not already
            // modifiable; otherwise the surrounding transaction is used.
            if (!transaction_.IsTransactionMode() || (transaction_.IsTransactionMode() && document.IsModifiable == false))
            {
                transaction_.Start();
            }

            var founEntities_ = new List<SelectedElement>() { foundEntity_ };

            // Tab iteration applies to curve-based elements, or, when DirectShape curve iteration
            // is on, to DirectShapes only. The single pick is then replaced by the highlighter's
            // current chain of elements.
            if (options?.IteratingOverElementsByTab == true
                && (options?.UseDirectShapeCurvesIterating != true && foundEntity_.element.Location is LocationCurve
                    || options?.UseDirectShapeCurvesIterating == true && foundEntity_.element is DirectShape))
            {
                var staggingElements_ = highlighter?.GetCurrentElements().Where(x => x.IsValidObject).ToList();

                if (!CollectionHelper.ListIsValid(staggingElements_))
                {
                    // With no valid chain, the picked element alone is used and pickMode stays
                    // Bypickobject.
                    staggingElements_ = new List<Element>() { foundEntity_.element };
                }
                else
                {
                    var pickedItems_ = highlighter.GetPickedItems();

                    // If every chain element is already picked, the mode is Byselected; if even
                    // one is new, it is Byfoundentities. For a chain A, B with only A picked, the
                    // result is Byfoundentities.
                    if (staggingElements_.All(x => pickedItems_.Any(y => y.element == x)))
                    {
                        pickMode = PickMode.Byselected;
                    }
                    else
                    {
                        pickMode = PickMode.Byfoundentities;
                    }
                }

                founEntities_ = staggingElements_.Select(element_ => new SelectedElement(element_, null)).ToList();
            }

            highlighter?.ProcessPick(founEntities_, pickMode);

            // Commits only a transaction this method started itself.
            if (transaction_.HasStarted())
            {
                transaction_.Commit();
            }

            postAction = PostAction.PickObjectSelection;

            // CloseAfterSelection always ends the session, and the IfThere variant ends it only
            // when something was found. Both return before the callback; the result is read from
            // selectedElements after the loop.
            if (options.CloseAfterPickObjectSelection.Equals(PickProcessorOptions.ActionAfterSelection.CloseAfterSelection) 
                || (options.CloseAfterPickObjectSelection.Equals(PickProcessorOptions.ActionAfterSelection.CloseAfterSelectionIfThereAreSelectedElements) && CollectionHelper.ListIsValid(founEntities_)))
            {
                isRunning = false;

                return;
            }

            // After each pick the callback receives the whole accumulated set, with linked copies
            // mapped back to link references.
            pickProcessor?.Invoke(GetOutputReferences(highlighter?.GetPickedItems()));
        }
        catch (Exception)
        {
            // Revit's pick prompt throws when cancelled. With the flag still false this counts as
            // the user pressing Esc, so the session ends. Otherwise the loop continues with
            // whatever postAction holds.
            if (WizardPickObjectOptions.IsEscProgrammatically == false)
            {
                isRunning = false;
                closedByEsc = true;

                return;
            }

            activationMode = ActivationMode.None;
        }
    }

    void RectangleSelection()
    {
        try
        {
            activationMode = ActivationMode.PickRectangle;

            // Null or invalid elements returned by Revit are dropped.
            var rectangleSelectedElements_ = PickRectangleArea(options).Where(x => x?.IsValidObject == true).ToList();

            activationMode = ActivationMode.None;

            this.ShiftSubEvent();

            IEnumerable<Element> founEntities_ = rectangleSelectedElements_;

            // In these two modes, Revit's own rectangle result is replaced by the elements that
            // rectangleSelector finds within the corners recorded by the hook.
            if (pickMode.Equals(PickMode.Byselected) || pickMode.Equals(PickMode.Bypickobject))
            {
                var bounding = hookService.GetSelectionCorners();

                founEntities_ = rectangleSelector?.SelectElementsInRectangle(bounding).ToList();
            }

            var founEntities = founEntities_.Select(element_ => new SelectedElement(element_, null)).ToList();

            var transaction_ = new RevitTransaction(document, ResourceStrings.GetString(1868169124), options.UseSubTransactions);

            if (!transaction_.IsTransactionMode() || (transaction_.IsTransactionMode() && document.IsModifiable == false))
            {
                transaction_.Start();
            }

            highlighter?.ProcessPick(founEntities, pickMode);

            if (transaction_.HasStarted())
            {
                transaction_.Commit();
            }

            postAction = PostAction.PickObjectSelection;

            // Only the IfThereAreSelectedElements setting closes after a rectangle;
            // CloseAfterSelection is not checked here.
            if (options.CloseAfterRectangleSelection.Equals(PickProcessorOptions.ActionAfterSelection.CloseAfterSelectionIfThereAreSelectedElements)
                && CollectionHelper.ListIsValid(founEntities))
            {
                isRunning = false;
                WizardPickObjectOptions.IsEscProgrammatically = false;

                return;
            }

            pickProcessor?.Invoke(GetOutputReferences(highlighter?.GetPickedItems()));
        }
        catch (Exception)
        {
            activationMode = ActivationMode.None;
            postAction = PostAction.PickObjectSelection;
        }
    }

    /// <summary>
    /// Turns the modifier state into pickMode. A command pending on the hook forces its key to
    /// count as pressed and sends a simulated event for that key.
    /// </summary>
    void ShiftSubEvent()
    {
        var releaseShiftKey_ = InputState.IsShiftPressed();

        var pressedRightCtrl_ = false;

        if (hookService.secondCommandPending)
        {
            releaseShiftKey_ = true;

            InputState.SimulateInput(InputState.VK_SHIFT, 0, InputState.KeyEventFlags, 0);
        }

        pressedRightCtrl_ = InputState.IsRightCtrlPressed();

        if (hookService.firstCommandPending)
        {
            pressedRightCtrl_ = true;

            InputState.SimulateInput(InputState.VK_RCONTROL, 0, InputState.KeyEventFlags, 0);
        }

        // Right Ctrl alone gives Byselected, and Shift plus right Ctrl gives Bypickobject.
        // Anything else gives Byfoundentities; for example, Shift alone leads there.
        if (!releaseShiftKey_ & pressedRightCtrl_)
        {
            pickMode = PickMode.Byselected;
        }
        else
        {
            if (releaseShiftKey_ & pressedRightCtrl_)
            {
                pickMode = PickMode.Bypickobject;
            }
            else
            {
                pickMode = PickMode.Byfoundentities;
            }
        }
    }

    SelectedElement PickObject()
    {
        lastPostAction = PostAction.PickObjectSelection;
        var prompt_ = options?.PromptPickObject;
        var filter_ = options?.PickObjectSelectionFilter;
        var objectType_ = options == null ? ObjectType.Element : options.ObjectType;

        if (uiDocument != null)
        {
            // Makes sure a view that supports picking is active before Revit is asked to prompt.
            RevitExtensions.ActivateSupportedView(uiDocument);
        }

        var reference_ = default(Reference);

        Element element_;
        DirectShape directShape_;

        // A prompt that is blank or whitespace counts as missing; the four branches choose the
        // PickObject overload that matches whether a prompt and a filter are present.
        if (string.IsNullOrWhiteSpace(prompt_))
        {
            if (filter_ == null)
            {
                reference_ = uiDocument?.Selection?.PickObject(objectType_);
            }
            else
            {
                reference_ = uiDocument?.Selection?.PickObject(objectType_, filter_);
            }
        }
        else
        {
            if (filter_ == null)
            {
                reference_ = uiDocument?.Selection?.PickObject(objectType_, prompt_);
            }
            else
            {
                reference_ = uiDocument?.Selection?.PickObject(objectType_, filter_, prompt_);
            }
        }

        // Link handling needs three things: links are enabled, the reference points into a linked
        // element, and the filter is the link-aware wrapper that knows the link document and
        // instance.
        if (options.UseLinks && reference_?.LinkedElementId.Equals(ElementId.InvalidElementId) != true && options.PickObjectSelectionFilter is LinkAwareSelectionFilter filter)
        {
            element_ = filter.LinkDocument?.GetElement(reference_.LinkedElementId);

            if (element_?.IsValidObject != true)
            {
                return null;
            }

            directShape_ = null;
            // An existing DirectShape copy for the same link instance and linked element is
            // reused, so repeated picks do not create duplicates.
            var item_ = linkedInformation?.FirstOrDefault(x => x.LinkedElementId == element_.Id && x.LinkInstanceId == filter.CurrentLink.Id);

            if (item_?.DirectShapeId == null)
            {
                directShape_ = DirectShapeBuilder.CreateTransformedShape(document, element_, filter.CurrentLink.GetTotalTransform(), options.UseSubTransactions);

                if (directShape_ != null)
                {
                    linkedInformation?.Add((LinkInstanceId: filter.CurrentLink.Id, LinkedElementId: element_.Id, DirectShapeId: directShape_.Id));
                }
            }
            else
            {
                directShape_ = (DirectShape)document.GetElement(item_?.DirectShapeId);
            }

            if (directShape_?.IsValidObject == true)
            {
                // The DirectShape stands in for the linked element, and the element's linked id is
                // carried along with it.
                return new SelectedElement(directShape_, element_.Id) { reference = this.GetPickObjectReferece(reference_) };
            }
        }
        else
        {
            element_ = document.GetElement(reference_);

            if (element_?.IsValidObject == true)
            {
                return new SelectedElement(element_, null) { reference = this.GetPickObjectReferece(reference_) };
            }
        }

        return null;
    }

    Reference GetPickObjectReferece(Reference reference_)
    {
        // A picked reference is kept only for Edge or Face picks; for other types the output later
        // builds a whole-element reference.
        return objectType.Equals(ObjectType.Edge) || objectType.Equals(ObjectType.Face) ? reference_ : null;
    }

    private IList<Element> PickRectangleArea(PickProcessorOptions pickProcessorOptions)
    {
        lastPostAction = PostAction.RectangleSelection;
        var prompt_ = pickProcessorOptions?.PromptPickRectangle;
        var filter_ = pickProcessorOptions?.RectangleSelectionFilter;
        IList<Element> elements_;

        // Uses the same four-way overload choice as PickObject, for the rectangle prompt.
        if (string.IsNullOrWhiteSpace(prompt_))
        {
            if (filter_ == null)
            {
                elements_ = uiDocument?.Selection?.PickElementsByRectangle();
            }
            else
            {
                elements_ = uiDocument?.Selection?.PickElementsByRectangle(filter_);
            }
        }
        else
        {
            if (filter_ == null)
            {
                elements_ = uiDocument?.Selection?.PickElementsByRectangle(prompt_);
            }
            else
            {
                elements_ = uiDocument?.Selection?.PickElementsByRectangle(filter_, prompt_);
            }
        }

        return elements_;
    }

    /// <inheritdoc/>
    public List<Reference> GetOutputReferences()
    {
        return GetOutputReferences(selectedElements);
    }

    /// <summary>
    /// Converts picked items into references for the caller, returning each linked copy as a link
    /// reference to the original element.
    /// </summary>
    List<Reference> GetOutputReferences(List<SelectedElement> foundEntities)
    {
        var references = new List<Reference>();

        if (foundEntities is null)
        {
            // A null list gives an empty result rather than null.
            return references;
        }

        try
        {
            foreach (var foundEntity in foundEntities)
            {
                // If no mapping matches, FirstOrDefault returns a default tuple whose
                // LinkedElementId is null, so the host branch below is taken.
                var linkedInfomation_ = linkedInformation.FirstOrDefault(x => x.DirectShapeId == foundEntity.element.Id);

                if (linkedInfomation_.LinkedElementId != null)
                {
                    var linkInstance_ = document.GetElement(linkedInfomation_.LinkInstanceId) as RevitLinkInstance;
                    var linkDoc_ = linkInstance_?.GetLinkDocument();
                    var element_ = linkDoc_?.GetElement(linkedInfomation_.LinkedElementId);

                    // A linked element that no longer resolves, for example after its link was
                    // unloaded, is left out.
                    if (element_?.IsValidObject != true)
                    {
                        continue;
                    }

                    var reference_ = new Reference(element_);
                    // The element reference is turned into a link reference through the instance,
                    // so the caller gets the linked element rather than the host copy.
                    reference_ = reference_.CreateLinkReference(linkInstance_);

                    // A stored face or edge reference takes precedence over the whole-element link
                    // reference.
                    if (foundEntity.reference != null)
                    {
                        references.Add(foundEntity.reference);
                    }
                    else
                    {
                        references.Add(reference_);
                    }
                }
                else
                {
                    if (foundEntity.reference != null)
                    {
                        references.Add(foundEntity.reference);
                    }
                    else
                    {
                        references.Add(new Reference(foundEntity.element));
                    }
                }
            }
        }
        catch { }

        return references;
    }
}
