/*
 * Runs an interactive selection session in the active Revit view. Repeated single picks or
 * rectangle picks change highlighting on elements, and the highlighted set is copied into the view
 * model together with flags that enable or disable assembly creation. Start prepares the selection
 * objects, hooks and muted sound. MainCycle then loops: CheckForFinishAction either reports an
 * exit condition or runs the selection named by GlobalSettings.PostAction, and FirstStepSelect
 * publishes the result. The loop rereads GlobalSettings on every pass, so values set elsewhere,
 * such as CurrentState or EscSender, decide when it stops. However the loop ends, the finally
 * block resets settings, unmutes, unhooks, stops the clicker and requests the current state again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Clipper2Lib;
using TreeAreaOutline.Common;
using TreeAreaOutline.Entities;
using TreeAreaOutline.Handlers;
using TreeAreaOutline.Handlers.ApplicationHandlers;
using TreeAreaOutline.Handlers.WindowsHandlers;
using TreeAreaOutline.SelectionFilters;
using TreeAreaOutline.Settings;
using TreeAreaOutline.StorageUtils;

namespace TreeAreaOutline.MainBL;

public class PickProcessor
{
    /// <summary>
    /// The clicker and the hook organiser share this clicker instance but are given separate
    /// PressKeyEntity objects.
    /// </summary>
    private readonly ClickSimulator _clickSimulator;
    private readonly HookOrganiser _hookOrganiser;
    private readonly SoundManager _soundManager;
    private readonly HighlightManager _highlightManager;
    /// <summary>
    /// These Revit references stay null until Start calls GetRevitObjects, and every selection and
    /// transaction method depends on them.
    /// </summary>
    private Selection _sel;
    private Document _doc;
    private UIDocument _uiDoc;
    private UIApplication _uiApp;
    /// <summary>
    /// Created in GetRevitObjects and used only when a rectangle selection unhighlights.
    /// </summary>
    private BoundingBoxIntersector _intersectManager;

    public PickProcessor()
    {
        // Settings are reset before anything else is built, so each new processor starts from a
        // clean pick state.
        GlobalSettings.ResetPickProcessorSettings();
        var pressKeyEntity = new PressKeyEntity();
        _clickSimulator = new ClickSimulator(pressKeyEntity);
        _highlightManager = new HighlightManager(GlobalSettings.ViewDataModel);
        _hookOrganiser = new HookOrganiser(_clickSimulator, new PressKeyEntity());
        _soundManager = new SoundManager();
    }

    public void Start(UIApplication uiapp)
    {
        // Must run before MainCycle. It sets the document and selection, and it sets PostAction to
        // single pick so the first pass starts a PickObject.
        GetRevitObjects(uiapp);

        try
        {
            MainCycle();
        }
        catch (Exception ex)
        {
            // Clears highlighting, unhooks and shows the message with its stack trace. The finally
            // block still runs afterwards, repeating the reset, unhook and state request.
            GlobalSettings.ResetPickProcessorSettings();
            CheckFromCatch();
            UnRegisterEvents();
            _clickSimulator.StopMultiClicker();
            var td = new TaskDialog("Exception details")
            {
                MainInstruction = ex.Message,
                MainContent = ex.StackTrace
            };

            td.Show();
            ApplicationFacade.MakeRequestWithoutForm(GlobalSettings.CurrentState);
        }
        finally
        {
            GlobalSettings.ResetPickProcessorSettings();
            _soundManager.UnMute();
            UnRegisterEvents();
            _clickSimulator.StopMultiClicker();

            ApplicationFacade.MakeRequestWithoutForm(GlobalSettings.CurrentState);
        }
    }

    private void MainCycle()
    {
        // Each pass first checks for exit or runs the pending selection, then publishes what is
        // highlighted. On exit, highlighting is cleared before leaving.
        while (true)
        {
            var isReadyToExit = CheckForFinishAction();
            if (isReadyToExit)
            {
                CheckFromCatch();
                break;
            }

            FirstStepSelect();
        }
    }

    /// <summary>
    /// Clears every highlight by passing an empty list, inside a transaction like every other
    /// highlight change in this class.
    /// </summary>
    private void CheckFromCatch()
    {
        var t = new Transaction(_doc);
        try
        {
            t.Start("EnvTreeOutline3_CheckFromCatch");
            _highlightManager.SetHighlightedElements(new List<PickedElement>());
            t.Commit();
        }
        finally
        {
            t.Dispose();
        }
    }

    private bool CheckForFinishAction()
    {
        if (CheckForExit())
            return true;
        // Any PostAction other than the two selection actions, including PreHighlightNextSet,
        // throws. Start's catch handles it.
        switch (GlobalSettings.PostAction)
        {
            case PostAction.StartRectangleSelection:
                StartRectangleSelection();
                break;
            case PostAction.StartPickObjectSelection:
                StartPickObject();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return false;
    }

    private bool CheckForExit()
    {
        // True when the tool is closing, when the state has moved to type editing or filled region
        // work, or when Esc was sent to change the main mode.
        return GlobalSettings.GlobalType.Equals(GlobalType.Exit) ||
               GlobalSettings.CurrentState.Equals(RequestId.EditFillRegionType) ||
               GlobalSettings.CurrentState.Equals(RequestId.WorkWithFilledRegions) ||
               GlobalSettings.EscSender.Equals(EscSender.ChangeMainMode);
    }

    private void FirstStepSelect()
    {
        // Does nothing while the state is filled region work or type editing, which CheckForExit
        // treats as exit anyway.
        if (!GlobalSettings.CurrentState.Equals(RequestId.WorkWithFilledRegions) &&
            !GlobalSettings.CurrentState.Equals(RequestId.EditFillRegionType))
        {
            // SelectAllRegions is a one-shot request. It is switched to Intermediate first so the
            // next pass does not highlight everything again.
            if (GlobalSettings.SelectionMode.Equals(SelectionMode.SelectAllRegions))
            {
                GlobalSettings.SelectionMode = SelectionMode.Intermediate;
                var tran = new Transaction(_doc);
                try
                {
                    tran.Start("EnvTreeOutline3_FirstStepSelect");
                    _highlightManager.HighlightAllRegions(_doc);
                    tran.Commit();
                }
                finally
                {
                    tran.Dispose();
                }

                ProcessPickedElements();
                return;
            }

            ProcessPickedElements();
            // Skips the MainMode update when a main mode change has been signalled.
            if (!GlobalSettings.EscSender.Equals(EscSender.ChangeMainMode)) UpdateModeOnIdling();
        }
    }

    /// <summary>
    /// A null selection leaves the view model untouched. An empty list still replaces the pool and
    /// sets the assembly flags for the current picking mode.
    /// </summary>
    private void ProcessPickedElements()
    {
        var selected = _highlightManager.GetSelectedElements();
        if (selected != null)
        {
            if (CollectionChecks.HasItems(selected))
            {
                // In plant picking mode, holes are always shown. Assembly creation is disabled if
                // any picked element is an assembly or belongs to one.
                if (GlobalSettings.ViewDataModel.IsPlantingAndAssembliesPickingMode)
                {
                    GlobalSettings.ViewDataModel.IsShowHolesIsNeeded = true;
                    if (!CheckForAssemblies(selected))
                    {
                        if (CheckForAssemblyInstanceId(selected))
                        {
                            GlobalSettings.ViewDataModel.IsCreateAssemblyIsNeeded = false;
                            GlobalSettings.ViewDataModel.IsCreateAssembliesIsEnabled = false;
                        }
                        else
                        {
                            GlobalSettings.ViewDataModel.IsCreateAssembliesIsEnabled = true;
                        }
                    }
                    else
                    {
                        GlobalSettings.ViewDataModel.IsCreateAssemblyIsNeeded = false;
                        GlobalSettings.ViewDataModel.IsCreateAssembliesIsEnabled = false;
                    }
                }
                else
                {
                    // For picked regions, the holes flag is read from the stored data of a single
                    // region. With several regions it becomes null, meaning no common value.
                    if (selected.Count == 1)
                    {
                        GlobalSettings.ViewDataModel.IsShowHolesIsNeeded =
                            FilledRegionStorage.GetWithHolesFlagFromFilledRegion(_doc, selected.First().Element);
                    }
                    else
                    {
                        GlobalSettings.ViewDataModel.IsShowHolesIsNeeded = null;
                    }

                    if (CheckForAssembliesInPlants(selected))
                    {
                        GlobalSettings.ViewDataModel.IsCreateAssemblyIsNeeded = false;
                        GlobalSettings.ViewDataModel.IsCreateAssembliesIsEnabled = false;
                    }
                    else
                    {
                        GlobalSettings.ViewDataModel.IsCreateAssembliesIsEnabled = true;
                    }
                }

                GlobalSettings.ViewDataModel.PickedElementsCountIsVisible = true;
                GlobalSettings.ViewDataModel.PoolOfPickedElements = selected;
            }
            else
            {
                GlobalSettings.ViewDataModel.PoolOfPickedElements = selected;
                if (GlobalSettings.ViewDataModel.IsPlantingAndAssembliesPickingMode)
                {
                    GlobalSettings.ViewDataModel.IsCreateAssembliesIsEnabled = true;
                }
                else
                {
                    GlobalSettings.ViewDataModel.IsCreateAssemblyIsNeeded = false;
                    GlobalSettings.ViewDataModel.IsCreateAssembliesIsEnabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Returns true when any picked filled region has no stored plants, or when any stored plant
    /// still in the document is an assembly or belongs to one. Non-region picks are ignored. For
    /// example, regions A with plants [tree1, tree2 in an assembly] and B give true at tree2. The
    /// inner break leaves only the plant loop, but result stays true.
    /// </summary>
    private bool CheckForAssembliesInPlants(List<PickedElement> selected)
    {
        var result = false;
        foreach (var pickedElement in selected)
        {
            if (pickedElement.Element is FilledRegion fRegion)
            {
                var ids = FilledRegionStorage.GetPlantsFromFilledRegion(_doc, fRegion);
                if (CollectionChecks.HasItems(ids))
                {
                    // Ids whose elements no longer exist resolve to null and are dropped.
                    var plants = ids.Select(GetElementFromThisDocumentById).Where(plant => plant != null).ToList();
                    foreach (var plant in plants)
                        if (plant is AssemblyInstance)
                        {
                            result = true;
                            break;
                        }
                        else if (plant.AssemblyInstanceId != null)
                        {
                            if (plant.AssemblyInstanceId != ElementId.InvalidElementId)
                            {
                                result = true;
                                break;
                            }
                        }
                }
                else
                {
                    result = true;
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// True if any picked element is itself an assembly instance.
    /// </summary>
    private bool CheckForAssemblies(List<PickedElement> selected)
    {
        var result = false;
        foreach (var pickedElement in selected)
            if (pickedElement.Element is AssemblyInstance)
            {
                result = true;
                break;
            }

        return result;
    }

    /// <summary>
    /// True if any picked element is a member of an assembly. Null and InvalidElementId both mean
    /// no membership.
    /// </summary>
    private bool CheckForAssemblyInstanceId(List<PickedElement> selected)
    {
        var result = false;
        foreach (var pickedElement in selected)
        {
            var element = pickedElement.Element;
            if (element.AssemblyInstanceId != null)
                if (element.AssemblyInstanceId != ElementId.InvalidElementId)
                {
                    result = true;
                    break;
                }
        }

        return result;
    }

    private void StartPickObject()
    {
        try
        {
            GlobalSettings.SelectionMode = SelectionMode.PickObject;
            GlobalSettings.EscSender = EscSender.User;

            _hookOrganiser.SetLeftButtonPush(false);

            var filter = new TreeSelectionFilter(GlobalSettings.CurrentState);
            var elements = new List<PickedElement>();
            // Blocks until the user picks an element that passes the filter. Cancelling throws,
            // which the general catch handles.
            var r = _sel.PickObject(ObjectType.Element, filter, LocalizationHelper.Localize("Pick points to outline"));
            var element = _doc.GetElement(r);

            // If PostAction was switched to PreHighlightNextSet during the wait, the picked
            // element is discarded and not highlighted.
            if (!GlobalSettings.PostAction.Equals(PostAction.PreHighlightNextSet))
            {
                var isFilledRegion = GlobalSettings.CurrentState.Equals(RequestId.PickFillRegions);
                elements.Add(new PickedElement
                {
                    Element = element,
                    ElementId = element.Id,
                    IsHighlighted = false,
                    IsFilledRegion = isFilledRegion
                });
                GlobalSettings.PickProcessorCycleNumber += 1;
                GlobalSettings.SelectionMode = SelectionMode.Intermediate;

                var t = new Transaction(_doc);

                try
                {
                    t.Start("EnvTreeOutline3_StartPickObject");
                    // AlwaysInvert overrides the chosen highlight action. Otherwise
                    // GlobalSettings.HighlightAction decides whether to add, remove or invert.
                    _highlightManager.ProcessHighlightingPoints(elements,
                        GlobalSettings.MainSelectionMode.Equals(MainSelectionMode.AlwaysInvert)
                            ? HighlightAction.Invert
                            : GlobalSettings.HighlightAction);

                    t.Commit();
                }
                finally
                {
                    t.Dispose();
                }
            }

            // Queues another single pick for the next pass of MainCycle.
            GlobalSettings.PostAction = PostAction.StartPickObjectSelection;
        }
        catch (Autodesk.Revit.Exceptions.InvalidOperationException)
        {
            // Only counts the cycle and leaves the modes as they were.
            GlobalSettings.PickProcessorCycleNumber += 1;
        }
        catch (Exception)
        {
            GlobalSettings.PickProcessorCycleNumber += 1;
            // A pending SelectAllRegions request is kept so FirstStepSelect can still act on it.
            if (!GlobalSettings.SelectionMode.Equals(SelectionMode.SelectAllRegions))
                GlobalSettings.SelectionMode = SelectionMode.Intermediate;

            // A user Esc during single picking clears all highlighting. The loop then continues
            // unless an exit condition is set.
            if (GlobalSettings.EscSender.Equals(EscSender.User) &&
                GlobalSettings.PostAction.Equals(PostAction.StartPickObjectSelection))
            {
                CheckFromCatch();
                return;
            }
        }
    }

    /// <summary>
    /// Keeps MainMode in step with the selection count. With 0 highlighted and mode PickPoints, the
    /// first helper sets Start and the second returns early. With 3 highlighted, only the second
    /// helper changes the mode, to PickPoints.
    /// </summary>
    private void UpdateModeOnIdling()
    {
        UpdateModeOnStart();
        UpdateModeOnIdlingPickPoints();
    }

    private void UpdateModeOnStart()
    {
        if (GlobalSettings.MainMode.Equals(MainMode.Start))
            return;
        var numberOfSelectedElements = _highlightManager.GetNumberOfSelectedElements();
        if (numberOfSelectedElements != 0)
            return;
        GlobalSettings.MainMode = MainMode.Start;
    }

    private void UpdateModeOnIdlingPickPoints()
    {
        if (GlobalSettings.MainMode.Equals(MainMode.PickPoints))
            return;
        var numberOfSelectedElements = _highlightManager.GetNumberOfSelectedElements();
        if (numberOfSelectedElements == 0)
            return;
        GlobalSettings.MainMode = MainMode.PickPoints;
    }

    private void StartRectangleSelection()
    {
        try
        {
            GlobalSettings.SelectionMode = SelectionMode.PickByRectangle;
            var filter = new TreeSelectionFilter(GlobalSettings.CurrentState);
            // Revit returns the elements whose filter check passed inside the dragged rectangle.
            IList<Element> pickedElements = _sel.PickElementsByRectangle(filter);
            GlobalSettings.SelectionMode = SelectionMode.Intermediate;

            // When unhighlighting, Revit's result is replaced by elements whose bounding boxes lie
            // under the rectangle recorded by the hook organiser.
            if (GlobalSettings.HighlightAction.Equals(HighlightAction.Unhighlight))
            {
                var rectanglePoints = _hookOrganiser.GetRectanglePoints();
                pickedElements = _intersectManager.GetUnderRectangle(_uiDoc.ActiveGraphicalView, rectanglePoints);
            }
            var isFilledRegion = GlobalSettings.CurrentState.Equals(RequestId.PickFillRegions);
            var newElements =
                pickedElements.Select(x => new PickedElement
                {
                    Element = x,
                    ElementId = x.Id,
                    IsHighlighted = false,
                    IsFilledRegion = isFilledRegion
                }).ToList();

            var t = new Transaction(_doc);

            try
            {
                t.Start("EnvTreeOutline3_StartRectangleSelection");
                _highlightManager.ProcessHighlightingElements(newElements,
                    GlobalSettings.MainSelectionMode.Equals(MainSelectionMode.AlwaysInvert)
                        ? HighlightAction.Invert
                        : GlobalSettings.HighlightAction);
                t.Commit();
            }
            finally
            {
                t.Dispose();
            }

            // After one rectangle, picking falls back to single picks.
            GlobalSettings.PostAction = PostAction.StartPickObjectSelection;
        }
        catch (Autodesk.Revit.Exceptions.InvalidOperationException)
        {
        }
        catch (Exception)
        {
            if (!GlobalSettings.SelectionMode.Equals(SelectionMode.SelectAllRegions))
                GlobalSettings.SelectionMode = SelectionMode.Intermediate;

            // Any other failure, such as a cancel, falls back to single picks.
            GlobalSettings.PostAction = PostAction.StartPickObjectSelection;
        }
    }

    private void GetRevitObjects(UIApplication uiapp)
    {
        // Must run first, because the intersector below is built with the document it stores.
        GetRevits(uiapp);
        _intersectManager = new BoundingBoxIntersector(_doc, _highlightManager);
        _hookOrganiser.Init(uiapp);
        _soundManager.Mute();
        RegisterEvents();
        GlobalSettings.PostAction = PostAction.StartPickObjectSelection;
        GlobalSettings.SelectionMode = SelectionMode.Intermediate;
        GlobalSettings.EscSender = EscSender.User;
    }

    private void GetRevits(UIApplication uiapp)
    {
        _sel = uiapp.ActiveUIDocument.Selection;
        _doc = uiapp.ActiveUIDocument.Document;
        _uiDoc = uiapp.ActiveUIDocument;
        _uiApp = uiapp;
    }

    private void RegisterEvents()
    {
        _hookOrganiser.Register();
    }

    private void UnRegisterEvents()
    {
        _hookOrganiser.Unregister();
    }

    /// <summary>
    /// Used as a method group to turn stored plant ids into elements of the active document.
    /// </summary>
    private Element GetElementFromThisDocumentById(ElementId arg)
    {
        return _doc.GetElement(arg);
    }
}
