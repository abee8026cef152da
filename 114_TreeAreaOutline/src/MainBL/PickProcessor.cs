/*
 * Runs a modal picking session inside Revit. Start prepares the hooks and mutes sound, then Loop
 * alternates a blocking pick with GoProcess. The pick is a single object or a rectangle, chosen by
 * GlobalSettings.PostAction. GoProcess copies the highlighted set into
 * GlobalSettings.ViewDataModel and keeps MainMode in step with it. All coordination goes through
 * the static GlobalSettings, which is read again after each blocking pick. The session ends when
 * NeedExit sees an exit request or a state change; cleanup then unregisters the hooks, stops the
 * multi-clicker and sends a request for CurrentState through ApplicationFacade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using MultiLan;
using TreeAreaOutline.Common;
using TreeAreaOutline.Entities;
using TreeAreaOutline.Handlers.ApplicationHandlers;
using TreeAreaOutline.Handlers.WindowsHandlers;
using TreeAreaOutline.PlantingRegionWPF;
using TreeAreaOutline.SelectionFilters;
using TreeAreaOutline.Settings;
using TreeAreaOutline.StorageUtils;
using TreeAreaOutline.Utilities;

namespace TreeAreaOutline.MainBL
{
    public class PickProcessor
    {
        #region Fields

        /// <summary>
        /// Selection, document and UI document of the active view, filled by GetCurrentSettings;
        /// they stay null until Start runs.
        /// </summary>
        private Selection sel;
        private Document doc;
        private UIDocument uidoc;
        private UIApplication uiApplication;
        /// <summary>
        /// Built once per processor; Start stops its multi-clicker on every way out of the session.
        /// </summary>
        private readonly ClickSimulator fieldClickSimulator;
        private readonly HookOrganiser fieldHookOrganiser;
        private readonly SoundManager fieldSoundManager;
        private readonly HighlightManager fieldHighlightManager;
        /// <summary>
        /// Created in Initialize because it needs the document; only rectangle picks in Unhighlight
        /// mode use it.
        /// </summary>
        private BoundingBoxIntersector fieldBoundingBoxIntersector;

        #endregion

        #region Constructor

        /// <summary>
        /// The constructor.
        /// </summary>
        public PickProcessor()
        {
            // Clears shared pick state before the helpers are built; Start clears it again when
            // the session ends.
            GlobalSettings.ResetPickProcessorSettings();
            PressKeyEntity pressKeyEntity = new PressKeyEntity();
            fieldClickSimulator = new ClickSimulator(pressKeyEntity);
            fieldHighlightManager = new HighlightManager(GlobalSettings.ViewDataModel);
            // The hook organiser gets the click simulator plus its own PressKeyEntity, separate
            // from the one handed to the simulator.
            fieldHookOrganiser = new HookOrganiser(fieldClickSimulator, new PressKeyEntity());
            fieldSoundManager = new SoundManager();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The Process method.
        /// </summary>
        /// <param name="uiapp">Current UIApplication.</param>
        public void Start(UIApplication uiapp)
        {
            // Initialize must run before the loop, because it sets doc and sel, which every pick
            // and transaction uses.
            Initialize(uiapp);

            try
            {
                Loop();
            }
            catch (Exception exception)
            {
                // Before showing the exception text and stack trace, undoes shared state,
                // highlighting, hooks and the multi-clicker.
                GlobalSettings.ResetPickProcessorSettings();
                UnhighlightAll();
                Unregister();
                fieldClickSimulator.StopMultiClicker();

                TaskDialog taskDialog = new TaskDialog("Exception information")
                {
                    MainInstruction = exception.Message,
                    MainContent = exception.StackTrace
                };
                taskDialog.Show();

                ApplicationFacade.MakeRequestWithoutForm(
                    GlobalSettings.CurrentState);
            }
            finally
            {
                // This block also runs after the catch, so after an exception the reset,
                // unregister, stop and request steps happen a second time; sound is unmuted only
                // here.
                GlobalSettings.ResetPickProcessorSettings();
                fieldSoundManager.UnMute();
                Unregister();
                fieldClickSimulator.StopMultiClicker();
                ApplicationFacade.MakeRequestWithoutForm(
                    GlobalSettings.CurrentState);
            }
        }

        #endregion

        #region Other Methods

        /// <summary>
        /// The Loop method.
        /// </summary>
        private void Loop()
        {
            // Each turn waits inside a blocking Revit pick (DetectActions) and then reflects its
            // result (GoProcess); only an exit request breaks out, and it clears all highlighting
            // first.
            while (true)
            {
                bool needToExit = DetectActions();

                if (needToExit)
                {
                    UnhighlightAll();

                    break;
                }

                GoProcess();
            }
        }

        /// <summary>
        /// The UnhighlightAll method.
        /// </summary>
        private void UnhighlightAll()
        {
            // An empty list given to SetHighlightedElements removes every highlight; the call sits
            // in a transaction because Revit allows document changes only inside one.
            using (Transaction t = new Transaction(doc))
            {
                t.Start("Unhighlight all.");

                fieldHighlightManager.SetHighlightedElements(
                    new List<PickedElement>());

                t.Commit();
            }
        }

        /// <summary>
        /// The NeedExit method.
        /// </summary>
        /// <returns>Bool value.</returns>
        private bool NeedExit()
        {
            // Any one condition ends the loop: the global type asks to exit, the state has moved
            // to one of the two filled-region states, or Esc was raised to change the main mode.
            bool result =
                GlobalSettings.GlobalType.Equals(
                    GlobalType.Exit)
                || GlobalSettings.CurrentState.Equals(
                    RequestId.EditFillRegionType)
                || GlobalSettings.CurrentState.Equals(
                    RequestId.WorkWithFilledRegions)
                || GlobalSettings.EscSender.Equals(
                    EscSender.ChangeMainMode);

            return result;
        }

        /// <summary>
        /// The DetectActions method.
        /// </summary>
        /// <returns>True when the picking loop has to stop.</returns>
        private bool DetectActions()
        {
            bool needToExit = NeedExit();

            bool result;

            if (needToExit)
            {
                result = true;
            }
            else
            {
                // Only these two post actions start a pick; any other value throws, and the
                // exception reaches Start's catch, which shows it and ends the session.
                switch (GlobalSettings.PostAction)
                {
                    case PostAction.StartRectangleSelection:
                        StartSelectByRectangle();
                        break;
                    case PostAction.StartPickObjectSelection:
                        StartSelectObject();
                        break;
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }

                result = false;
            }

            return result;
        }

        /// <summary>
        /// The GoProcess method.
        /// </summary>
        private void GoProcess()
        {
            // In the two filled-region states nothing is processed here, and NeedExit stops the
            // loop on the next turn.
            bool needMainProcess = !GlobalSettings.CurrentState.Equals(
                                       RequestId.WorkWithFilledRegions)
                                   && !GlobalSettings.CurrentState.Equals(
                                       RequestId.EditFillRegionType);

            if (needMainProcess)
            {
                // A SelectAllRegions request is used up here: the mode drops to Intermediate first
                // so it runs once, then all regions are highlighted and the view model refreshed,
                // with CheckModes skipped on this path.
                if (GlobalSettings.SelectionMode.Equals(SelectionMode.SelectAllRegions))
                {
                    GlobalSettings.SelectionMode = SelectionMode.Intermediate;

                    using (Transaction t = new Transaction(doc))
                    {
                        t.Start("Highlight all regions.");

                        fieldHighlightManager.HighlightAllRegions(doc);

                        t.Commit();
                    }

                    manageDataModel();
                }
                else
                {
                    manageDataModel();

                    // When Esc came from a main-mode change, MainMode is left as it was set
                    // elsewhere.
                    if (!GlobalSettings.EscSender.Equals(
                            EscSender.ChangeMainMode))
                    {
                        CheckModes();
                    }
                }
            }
        }

        /// <summary>
        /// The manageDataModel method.
        /// </summary>
        private void manageDataModel()
        {
            // Copies the highlighted elements into the view model and sets the assembly and hole
            // flags from them; a null list changes nothing.
            List<PickedElement> result =
                fieldHighlightManager.GetSelectedElements();

            if (result != null)
            {
                bool anyObject = result.Any();

                if (anyObject)
                {
                    bool isPlantingAssembliesPickingMode =
                        GlobalSettings.ViewDataModel
                            .IsPlantingAndAssembliesPickingMode;

                    // In planting-and-assemblies mode holes are always shown, and assembly
                    // creation is disabled when any pick is an assembly or belongs to one,
                    // otherwise enabled; IsCreateAssemblyIsNeeded is only ever cleared here.
                    if (isPlantingAssembliesPickingMode)
                    {
                        GlobalSettings
                                .ViewDataModel.IsShowHolesIsNeeded = true;

                        bool anyIsAssemblyInstance =
                            checkAnyIsAssemblyInstance(result);

                        if (!anyIsAssemblyInstance)
                        {
                            bool anyHasAssemblyIds =
                                checkAnyHasAssemblyIds(result);

                            if (anyHasAssemblyIds)
                            {
                                GlobalSettings
                                    .ViewDataModel
                                    .IsCreateAssemblyIsNeeded = false;

                                GlobalSettings
                                        .ViewDataModel
                                        .IsCreateAssembliesIsEnabled =
                                    false;
                            }
                            else
                            {
                                GlobalSettings
                                        .ViewDataModel
                                        .IsCreateAssembliesIsEnabled =
                                    true;
                            }
                        }
                        else
                        {
                            GlobalSettings
                                .ViewDataModel
                                .IsCreateAssemblyIsNeeded = false;

                            GlobalSettings
                                    .ViewDataModel
                                    .IsCreateAssembliesIsEnabled =
                                false;
                        }
                    }
                    else
                    {
                        // A single picked region shows its own stored hole flag; several picks
                        // give null, a mixed state.
                        bool isOnlyOne = result.Count == 1;

                        if (isOnlyOne)
                        {
                            GlobalSettings
                                .ViewDataModel.IsShowHolesIsNeeded =
                                FilledRegionStorage
                                    .GetWithHolesFlagFromFilledRegion(
                                        doc,
                                        result.First().Element);
                        }
                        else
                        {
                            GlobalSettings
                                .ViewDataModel.IsShowHolesIsNeeded = null;
                        }

                        // Creation is disabled when checkAllHaveAssemblyIds is true, for example
                        // when one region has no stored plants or has a plant inside an assembly.
                        bool allHaveAssemblyIds =
                            checkAllHaveAssemblyIds(result);

                        if (allHaveAssemblyIds)
                        {
                            GlobalSettings
                                .ViewDataModel
                                .IsCreateAssemblyIsNeeded = false;

                            GlobalSettings
                                    .ViewDataModel
                                    .IsCreateAssembliesIsEnabled =
                                false;
                        }
                        else
                        {
                            GlobalSettings
                                    .ViewDataModel
                                    .IsCreateAssembliesIsEnabled =
                                true;
                        }
                    }

                    GlobalSettings
                            .ViewDataModel.PickedElementsCountIsVisible =
                        true;

                    GlobalSettings
                            .ViewDataModel
                            .PoolOfPickedElements = result;
                }
                else
                {
                    // With an empty selection the pool is still replaced, so the view shows
                    // nothing picked. Planting mode keeps creation enabled, and other modes turn
                    // both flags off.
                    GlobalSettings
                            .ViewDataModel
                            .PoolOfPickedElements = result;

                    bool isPlantingAssembliesPickingMode =
                        GlobalSettings.ViewDataModel
                            .IsPlantingAndAssembliesPickingMode;

                    if (isPlantingAssembliesPickingMode)
                    {
                        GlobalSettings
                                .ViewDataModel.IsCreateAssembliesIsEnabled =
                            true;
                    }
                    else
                    {
                        GlobalSettings
                                .ViewDataModel
                                .IsCreateAssemblyIsNeeded =
                            false;

                        GlobalSettings
                                .ViewDataModel
                                .IsCreateAssembliesIsEnabled =
                            false;
                    }
                }
            }
        }

        /// <summary>
        /// The checkAllHaveAssemblyIds method.
        /// </summary>
        /// <param name="pickedElements">List of PickedElements.</param>
        /// <returns>Bool value.</returns>
        private bool checkAllHaveAssemblyIds(
            List<PickedElement> pickedElements)
        {
            // Returns true as soon as one filled region either has no stored plants, or has a
            // resolved plant that is an assembly instance or lies inside one. Non-region elements
            // are skipped, and an empty list gives false.
            bool result = false;

            foreach (PickedElement element in pickedElements)
            {
                if (element.Element is FilledRegion filledRegion)
                {
                    List<ElementId> ids =
                        FilledRegionStorage.GetPlantsFromFilledRegion(
                            doc, filledRegion);

                    if (ids.Any())
                    {
                        // Stored ids are resolved through Traverse; ids with no element in the
                        // document give null and are dropped.
                        List<Element> list = ids.Select(Traverse).Where(e => e != null).ToList();

                        foreach (Element e in list)
                        {
                            if (e is AssemblyInstance)
                            {
                                result = true;

                                // This break leaves only the inner loop; the outer loop goes on,
                                // but result can no longer turn false.
                                break;
                            }

                            if (e.AssemblyInstanceId != null &&
                                e.AssemblyInstanceId !=
                                ElementId.InvalidElementId)
                            {
                                result = true;

                                break;
                            }
                        }
                    }
                    else
                    {
                        // A region with no stored plant ids counts as a hit and stops the search.
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The checkAnyIsAssemblyInstance method.
        /// </summary>
        /// <param name="pickedElements">List of PickedElements.</param>
        /// <returns>Bool value.</returns>
        private bool checkAnyIsAssemblyInstance(
            List<PickedElement> pickedElements)
        {
            // True if any picked element is itself an assembly instance; an empty list gives
            // false.
            bool result = false;

            foreach (PickedElement element in pickedElements)
            {
                if (element.Element is AssemblyInstance)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// The checkAnyHasAssemblyIds method.
        /// </summary>
        /// <param name="pickedElements">List of PickedElements.</param>
        /// <returns>Bool value.</returns>
        private bool checkAnyHasAssemblyIds(
            List<PickedElement> pickedElements)
        {
            // True if any picked element belongs to an assembly, meaning it has a valid
            // AssemblyInstanceId; every element type is checked, not only regions.
            bool result = false;

            foreach (PickedElement element in pickedElements)
            {
                Element filledRegion = element.Element;

                if (filledRegion.AssemblyInstanceId != null &&
                    filledRegion.AssemblyInstanceId !=
                    ElementId.InvalidElementId)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// The StartSelectObject method.
        /// </summary>
        private void StartSelectObject()
        {
            // Runs one single-element pick through the tree filter for the current state and
            // highlights the result. The cycle counter grows on a completed pick and on both
            // failure paths, but not when PreHighlightNextSet is set.
            try
            {
                GlobalSettings.SelectionMode = SelectionMode.PickObject;
                GlobalSettings.EscSender = EscSender.User;

                fieldHookOrganiser.SetLeftButtonPush(false);

                TreeSelectionFilter treeFilter = new TreeSelectionFilter(GlobalSettings.CurrentState);

                List<PickedElement> result = new List<PickedElement>();

                // Blocks until the user picks an element that passes the filter, or cancels, which
                // throws.
                Reference referentPoint = sel.PickObject(
                    Autodesk.Revit.UI.Selection.ObjectType.Element,
                    treeFilter,
                    Resource.PickPoints);

                Element picked = doc.GetElement(referentPoint);

                // If PreHighlightNextSet is set when the pick returns, the element is not
                // highlighted; either way the post action goes back to single picks.
                if (!GlobalSettings.PostAction.Equals(PostAction.PreHighlightNextSet))
                {
                    bool isFilledRegion =
                        GlobalSettings.CurrentState.Equals(RequestId.PickFillRegions);

                    result.Add(
                        new PickedElement
                        {
                            Element = picked,
                            ElementId = picked.Id,
                            IsHighlighted = false,
                            IsFilledRegion = isFilledRegion
                        });

                    GlobalSettings.PickProcessorCycleNumber++;

                    GlobalSettings.SelectionMode = SelectionMode.Intermediate;

                    using (Transaction t = new Transaction(doc))
                    {
                        t.Start("Process highlighting points.");

                        // AlwaysInvert overrides the chosen action, so Invert is used whatever
                        // HighlightAction holds.
                        fieldHighlightManager.ProcessHighlightingPoints(
                            result,
                            GlobalSettings.MainSelectionMode.Equals(MainSelectionMode.AlwaysInvert)
                                ? HighlightAction.Invert
                                : GlobalSettings.HighlightAction);

                        t.Commit();
                    }
                }

                GlobalSettings.PostAction = PostAction.StartPickObjectSelection;
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                GlobalSettings.PickProcessorCycleNumber++;
            }
            catch (Exception)
            {
                GlobalSettings.PickProcessorCycleNumber++;

                // Keeps SelectAllRegions if it was set while the pick waited, so GoProcess can act
                // on it; any other mode goes back to Intermediate.
                bool notAllHighlighted = !GlobalSettings.SelectionMode.Equals(SelectionMode.SelectAllRegions);

                if (notAllHighlighted)
                {
                    GlobalSettings.SelectionMode = SelectionMode.Intermediate;
                }

                // If Esc is still marked as from the user during a plain single pick, all
                // highlighting is cleared; if EscSender or PostAction were changed meanwhile, the
                // highlight stays for the next step.
                bool isUserAndPickObject = GlobalSettings.EscSender.Equals(EscSender.User)
                                           && GlobalSettings.PostAction.Equals(PostAction.StartPickObjectSelection);

                if (isUserAndPickObject)
                {
                    UnhighlightAll();
                }
            }
        }

        /// <summary>
        /// The CheckModes method.
        /// </summary>
        private void CheckModes()
        {
            // Keeps MainMode in line with the selection count: zero selected gives Start, one or
            // more gives PickPoints. Example: mode PickPoints with 0 selected, CheckModeProcessing
            // sets Start and CheckSettingMode returns on 0; mode Start with 3 selected, the first
            // returns at once and the second sets PickPoints.
            CheckModeProcessing();
            CheckSettingMode();
        }

        /// <summary>
        /// The CheckModeProcessing method.
        /// </summary>
        private void CheckModeProcessing()
        {
            if (GlobalSettings.MainMode.Equals(
                    MainMode.Start))
            {
                return;
            }

            int number = fieldHighlightManager
                .GetNumberOfSelectedElements();

            bool isSelected = number != 0;

            if (isSelected)
            {
                return;
            }

            GlobalSettings.MainMode = MainMode.Start;
        }

        /// <summary>
        /// The CheckSettingMode method.
        /// </summary>
        private void CheckSettingMode()
        {
            if (GlobalSettings.MainMode.Equals(
                    MainMode.PickPoints))
            {
                return;
            }

            int number = fieldHighlightManager
                .GetNumberOfSelectedElements();

            bool isNotSelected = number == 0;

            if (isNotSelected)
            {
                return;
            }

            GlobalSettings.MainMode = MainMode.PickPoints;
        }

        /// <summary>
        /// The StartSelectByRectangle method.
        /// </summary>
        private void StartSelectByRectangle()
        {
            // Runs one rectangle pick through the tree filter, applies highlight, unhighlight or
            // invert to the result in one transaction, then returns the post action to single
            // picks.
            try
            {
                bool isFilledRegion = GlobalSettings.CurrentState.Equals(RequestId.PickFillRegions);

                GlobalSettings.SelectionMode = SelectionMode.PickByRectangle;

                TreeSelectionFilter treeFilter = new TreeSelectionFilter(GlobalSettings.CurrentState);
                
                IList<Autodesk.Revit.DB.Element> refList = sel.PickElementsByRectangle(treeFilter);

                GlobalSettings.SelectionMode = SelectionMode.Intermediate;

                // In Unhighlight mode the filtered result is replaced by every element the
                // bounding-box intersector finds under the rectangle corners recorded by the hook
                // organiser.
                if (GlobalSettings.HighlightAction.Equals(HighlightAction.Unhighlight))
                {
                    ( System.Drawing.Point fTransit, System.Drawing.Point sTransit ) = fieldHookOrganiser.GetRectanglePoints();

                    refList = fieldBoundingBoxIntersector.GetUnderRectangle(uidoc.ActiveGraphicalView, ( fTransit, sTransit ));
                }

                List<PickedElement> preTempList = refList
                    .Select(
                        element => new PickedElement
                        {
                            IsFilledRegion = isFilledRegion,
                            Element = element,
                            ElementId = element.Id,
                            IsHighlighted = false
                        }
                    )
                    .ToList();

                using (Transaction t = new Transaction(doc))
                {
                    t.Start("Process highlighting elements.");

                    fieldHighlightManager.ProcessHighlightingElements(
                        preTempList,
                        GlobalSettings.MainSelectionMode.Equals(MainSelectionMode.AlwaysInvert)
                            ? HighlightAction.Invert
                            : GlobalSettings.HighlightAction);

                    t.Commit();
                }

                GlobalSettings.PostAction = PostAction.StartPickObjectSelection;
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
            }
            catch (Exception)
            {
                // Any other failure returns to single picks. After an InvalidOperationException
                // nothing changes, so PostAction keeps StartRectangleSelection and the next loop
                // turn starts another rectangle.
                if (!GlobalSettings.SelectionMode.Equals(SelectionMode.SelectAllRegions))
                    GlobalSettings.SelectionMode = SelectionMode.Intermediate;
                GlobalSettings.PostAction = PostAction.StartPickObjectSelection;
            }
        }

        /// <summary>
        /// The Initialize method.
        /// </summary>
        /// <param name="uiapp">Current UIApplication.</param>
        private void Initialize(UIApplication uiapp)
        {
            // GetCurrentSettings runs first because the intersector takes the document; the last
            // three lines make the first loop turn a single-object pick, with Esc counted as from
            // the user.
            GetCurrentSettings(uiapp);

            fieldBoundingBoxIntersector = new BoundingBoxIntersector(doc, fieldHighlightManager);

            fieldHookOrganiser.Init(uiapp);

            fieldSoundManager.Mute();

            Register();

            GlobalSettings.PostAction = PostAction.StartPickObjectSelection;
            GlobalSettings.SelectionMode = SelectionMode.Intermediate;
            GlobalSettings.EscSender = EscSender.User;
        }

        /// <summary>
        /// The GetCurrentSettings method.
        /// </summary>
        /// <param name="uiapp">Current UiApplication.</param>
        private void GetCurrentSettings(UIApplication uiapp)
        {
            // Captured once per Start, so the session keeps working on the document that was
            // active when it began.
            sel = uiapp.ActiveUIDocument.Selection;

            doc = uiapp.ActiveUIDocument.Document;

            uidoc = uiapp.ActiveUIDocument;

            uiApplication = uiapp;
        }

        /// <summary>
        /// The Register method.
        /// </summary>
        private void Register()
        {
            fieldHookOrganiser.Register();
        }

        /// <summary>
        /// The Unregister method.
        /// </summary>
        private void Unregister()
        {
            fieldHookOrganiser.Unregister();
        }

        /// <summary>
        /// Resolves an id in the current document; an id with no element gives null, which the
        /// caller filters out.
        /// </summary>
        private Element Traverse(ElementId id)
        {
            return doc.GetElement(id);
        }

        #endregion
    }
}
