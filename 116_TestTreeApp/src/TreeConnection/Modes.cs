/*
 * Runs the plugin's interactive Revit modes: picking trees to join with a connecting spline,
 * placing new tree instances on a connection, editing and deleting connections, finding existing
 * ones, grouping line scatter assemblies and placing tags. Most modes loop on Revit selection
 * prompts and leave the loop when a prompt ends in an exception, then pass the next state to
 * ApplicationFacade.MyForm.MakeRequest. State is shared through ApplicationSettings: the ordered
 * tree UniqueIds in SelectedElmnts.Trees, the CurSpl spline tuple, CurSpline and PrevSpline,
 * AsmblIns, CurrentState and the ViewDataModel flags that switch UI panels. WaitMode records the
 * picked spline there, so AddTreeMode, EditConnectionMode and DeleteConnectionMode must run after
 * it. Spline edits made while picking sit in TransactionGroups, so a cancelled sequence can be
 * rolled back or merged as one.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TestTreeApp.Common;
using TestTreeApp.Handlers;
using TestTreeApp.PressKeyNS;
using TestTreeApp.SelectionFilters;
using TestTreeApp.TreeConnection;
using TestTreeApp.UsersWindowWPF.MVVM;
using TestTreeApp.UsersWindowWPF.MVVM.DialogView;
using Visibility = System.Windows.Visibility;

namespace TestTreeApp.TreeConnection
{
    /// <summary>
    /// Static entry points, one per request state, that read and write the shared
    /// ApplicationSettings rather than keeping state of their own.
    /// </summary>
    public static class Modes
    {
        /// <summary>
        /// Lets the user pick trees one at a time until the pick is aborted, then stores the result
        /// on the built spline and may create an assembly from it.
        /// </summary>
        public static void PickTreeMode(UIDocument uidoc)
        {
            // Clears the flip type so the first spline built by PickTreeProcessor does not inherit
            // the arc flip of an earlier connection.
            ApplicationSettings.ViewDataModel.FlipArcType = "None";

            // Locks the place-and-connect tab while picking runs; it is unlocked again once the
            // picked trees have been stored.
            ApplicationSettings.ViewDataModel.IsPlaceAndConnectTabIsEnabled = false;
            ApplicationSettings.ViewDataModel.IsFlipArcsPanelIsEnabled = System.Windows.Visibility.Visible; // Task-38. Enable buttons for all cases except LineScatter group

            // UpdateElements stays at None for the whole pick session and is set back to Working
            // just before the next request is made.
            ApplicationSettings.UpdateElements = UpdateElements.None;

            Document doc = uidoc.Document;
            List<ElementId> storedFamilies;
            // A null plant list, null spline id and null assembly put the processor in plain pick
            // mode, so it starts with an empty tree list and builds a new spline.
            bool isCanceledPickMode = PickTreeProcessor(uidoc, doc, null, null, null);


            // A connection needs at least two trees; with one or none, nothing is stored and the
            // mode just restores the UI.
            if (ApplicationSettings.SelectedElmnts.Trees.Count > 1)
            {
                // A rollback operation type means the pick session was undone, so its spline gets
                // no storage and no assembly.
                if (ApplicationSettings.TransactionOperationType != TransactionOperationType.Rollback)
                {
                    // Writes the ordered tree ids and the connection type onto the spline in
                    // CurSpl, then marks it as the selected group's spline before the assembly is
                    // built.
                    StorageUtils.SetStorage(doc, ApplicationSettings.CurSpl.Item1, ApplicationSettings.SelectedElmnts.Trees, true);
                    StorageUtils.SetConnectionTypeToSpline(doc, ApplicationSettings.CurSpl, true);
                    ApplicationSettings.SelectedElmnts.SplineId = ApplicationSettings.CurSpl;
                    // isCanceledPickMode is passed as the disassemble flag, so a session where the
                    // cannot-add message was accepted leads to no new assembly.
                    RunAssemblyCreating(doc, ApplicationSettings.SelectedElmnts, null, isCanceledPickMode, false);
                    // The line scatter schema exists only in documents that already hold such
                    // assemblies; without it the shape step below is skipped.
                    Schema scatterLineStorageSchema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);
                    if (scatterLineStorageSchema != null)
                    {
                        // The returned ids are line scatter elements among the picked trees; each
                        // one gets its shape storage marked as "Stored".
                        storedFamilies = AssemblyBL.CheckIfItsFirstPickedElementInLineScAssembly(doc, ApplicationSettings.SelectedElmnts.Trees);
                        if (storedFamilies != null)
                        {
                            if (storedFamilies.Any())
                            {
                                foreach (var item in storedFamilies)
                                {
                                    Element newFamily = doc.GetElement(item);
                                    // Each element gets its own transaction, so a failure on one
                                    // does not undo the shape data already written for the others.
                                    using (Transaction tr = new Transaction(doc))
                                    {
                                        tr.Start("Creating shape for a stored family!");
                                        StorageUtils.StorageShapes(doc, scatterLineStorageSchema, newFamily, "Stored", true);
                                        tr.Commit();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Re-enables the panels that were locked while picking, whatever the outcome of the
            // session.
            ApplicationSettings.ViewDataModel.IsPlaceAndConnectTabIsEnabled = true;
            ApplicationSettings.ViewDataModel.IsDefaultPanelIsEnabled = Visibility.Visible;
            ApplicationSettings.ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;

            ApplicationSettings.UpdateElements = UpdateElements.Working;
            // Hands the state, possibly changed inside PickTreeProcessor after an aborted pick,
            // back to the form so the next mode can start.
            ApplicationFacade.MyForm.MakeRequest(ApplicationSettings.CurrentState);
        }
        // - one method for 'EditConnectionMode' and 'PickTreeMode'
        public static bool PickTreeProcessor(UIDocument uidoc, Document doc, string[] plants, string splineId, AssemblyInstance assemblyInst)
        {
            // Task-32,33
            #region Note
            // if CreateInEditMode == None
            // - if in AssemblyInstance (the editing one) elements are in other assemblies, we're disable "CreateAssembliesPanel", and roll back to 'Innactive'
            // if (ApplicationSettings.ViewDataModel.IsCreateAssembliesPanelIsEnabled = true), we need to disable isCreateAssembliesPanelIsEnabled in EditMode
            // if AssemblyInstance (the editing one) is null, we're activate "CreateAssembliesPanel" (degault status, when PickTreeMode starting all the time_
            #endregion
            if (ApplicationSettings.CreateInEditMode == CreateAssemblyInEditMode.None)
            {
                // Only used when no assembly is being created in edit mode: if any preset plant
                // already belongs to another assembly, the create-assemblies panel is turned off.
                bool elementsInOtherAsmbl = false;
                if (plants != null)
                {
                    if (AssemblyBL.CheckIfElementsInOtherAssemblies(doc, plants.ToList(), null))
                    {
                        elementsInOtherAsmbl = true;
                    }
                }
                if (elementsInOtherAsmbl == true)
                {
                    ApplicationSettings.ViewDataModel.IsCreateAssembliesPanelIsEnabled = false;
                }
                else
                {
                    ApplicationSettings.ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
                }
            }

            // Settings are reset before the preset plants are copied in, so in edit mode the list
            // starts with exactly the spline's stored trees.
            ApplicationSettings.ResetElementsSettings();
            // Restricts picks to tree elements, so PickObject returns only trees.
            TreeSelectionFilter filter = new TreeSelectionFilter(SelectionMode.Tree, null);
            // Every spline rebuild in the loop belongs to this group, so if the selection drops
            // below two trees it can be rolled back in one step, and at the end it is merged into
            // one undo entry.
            TransactionGroup transGroup = new TransactionGroup(doc);
            if (plants != null)
            {
                // In edit mode the selection starts with the stored trees, in their stored order.
                ApplicationSettings.SelectedElmnts.Trees = plants.ToList();
            }

            // Holds the existing spline's UniqueId only when splineId resolves to a curve element;
            // otherwise newSpline stays null and the first rebuild creates a new spline.
            var curSpl = (newSpline: (string)null, curConnectionType: ConnectionLineType.Line, curFlipType: string.Empty);
            if (splineId != null)
            {
                if (splineId != string.Empty)
                {
                    if (doc.GetElement(splineId) is CurveElement curveElem)
                    {
                        var uniqID = curveElem.UniqueId;
                        curSpl = (uniqID, curConnectionType: ApplicationSettings.ViewDataModel.ConnectionLineType, curFlipType: ApplicationSettings.ViewDataModel.FlipArcType);
                    }
                }
            }
            // Set when the user accepts the cannot-add message and returned to the caller, which
            // passes it on as the disassemble flag of RunAssemblyCreating.
            bool isCanceledPickMode = false;
            // The loop ends only through the break in the catch, when a pick is aborted and no
            // spline recreation is pending.
            while (true)
            {
                if (ApplicationSettings.NeedToRecreateSpline == NeedToRecreateSpline.None) // - here, only for first step (to append at least two trees)
                {
                    {
                        if (curSpl.newSpline != null)
                        {
                            // Each pass re-seeds CurSpl with the existing spline id and the line
                            // type and flip currently chosen in the UI, so the next rebuild uses
                            // the latest settings.
                            ApplicationSettings.CurSpl = (curSpl.newSpline, ApplicationSettings.ViewDataModel.ConnectionLineType, ApplicationSettings.ViewDataModel.FlipArcType);
                        }
                        try
                        {
                            // - To Start TransGroup immediately if we canceled at previous step                            
                            if (transGroup.HasStarted() == false)
                            {
                                // The group is started here on the first pass and again after a
                                // rollback, since the rollback path restarts it only when the tree
                                // count falls below two.
                                transGroup.Start("canceled transaction");
                            }

                            
                            // PickObject throws when the user aborts the pick; that exception
                            // leads to the catch below, which decides whether the loop ends.
                            ApplicationSettings.NextElmnt = doc.GetElement(uidoc.Selection.PickObject(ObjectType.Element, filter, Localizer.Translate("Select another plantings: ")));

                            // - RB Сhecking duplicates
                            if (!ApplicationSettings.SelectedElmnts.Trees.Contains(ApplicationSettings.NextElmnt.UniqueId))
                            {
                                // foundElementStorage and ordedList hold the line scatter trees
                                // that may be added together with the picked one; ordedList stays
                                // null when only one tree is added.
                                List<string> foundElementStorage = null;
                                bool isNeedDoNotShow = false;
                                List<string> ordedList = null;
                                // The result decides whether the add-all dialog is shown;
                                // foundElementStorage gives the ids that can be added with the
                                // pick, and isCreateButtonDisabled turns off assembly creation.
                                bool isItFirstElementInLineScatterAssembly = AssemblyBL.CheckIfItsFirstPickedElementInLineScAssembly(doc, ApplicationSettings.NextElmnt.UniqueId, ApplicationSettings.SelectedElmnts.Trees, out foundElementStorage, out bool isCreateButtonDisabled);
                                if (isItFirstElementInLineScatterAssembly)
                                {
                                    var dlgRes = new DoNotShowAgainForm();
                                    dlgRes.Title = Localizer.Translate("Add all parametrized trees?");

                                    dlgRes.ShowDialog();
                                    // The dialog returns its answer through Tag as a bool; true
                                    // means all the related trees are added at once instead of
                                    // only the picked one.
                                    bool askNeedToShowAgainIfTrue = (bool)dlgRes.Tag;
                                    if (askNeedToShowAgainIfTrue)
                                    {
                                        isNeedDoNotShow = true;
                                    }
                                }

                                if (isCreateButtonDisabled)
                                {
                                    // When the picked tree's assembly forbids a new one, both the
                                    // create flag and its panel are turned off before the tree is
                                    // added.
                                    ApplicationSettings.ViewDataModel.IsCreateAssemblyIsNeeded = false;
                                    ApplicationSettings.ViewDataModel.IsCreateAssembliesPanelIsEnabled = false;
                                }

                                if (isNeedDoNotShow)
                                {
                                    // The related trees are put in their own order and appended at
                                    // the end, which is why a rejection later removes exactly that
                                    // many entries from the end.
                                    ordedList = AssemblyBL.GetTheRightOrderOfLineScatterElements(doc, foundElementStorage);
                                    ApplicationSettings.SelectedElmnts.Trees.AddRange(ordedList);
                                }
                                else
                                {
                                    if (ApplicationSettings.SelectedElmnts.Trees.Count > 1)
                                    {
                                        // With two or more trees, the new one is inserted where
                                        // Main.AddNewTreeToTheRightPosition places it; with zero
                                        // or one, position does not matter and it is appended.
                                        ApplicationSettings.SelectedElmnts.Trees = Main.AddNewTreeToTheRightPosition(doc, ApplicationSettings.SelectedElmnts.Trees, ApplicationSettings.NextElmnt.UniqueId);
                                    }
                                    else
                                    {
                                        ApplicationSettings.SelectedElmnts.Trees.Add(ApplicationSettings.NextElmnt.UniqueId);
                                    }
                                }


                                // The other-assemblies check only triggers the message when an
                                // assembly is to be created; otherwise it just decides whether the
                                // panel stays enabled.
                                if (ApplicationSettings.ViewDataModel.IsCreateAssemblyIsNeeded)
                                {
                                    // - To understand, that we'll create a separate assembly, but we'll disable this feature
                                    if (AssemblyBL.CheckIfElementsInOtherAssemblies(doc, ApplicationSettings.SelectedElmnts.Trees, assemblyInst))
                                    {
                                        // Filled by the message prompt when it creates a tree;
                                        // used only to delete that tree again if the user rejects.
                                        ElementId newTreeId = null;
                                        // The message is posted at most once per session; after it
                                        // is accepted, further overlapping picks are kept without
                                        // asking until isCanceledPickMode is reset.
                                        if (!isCanceledPickMode)
                                        {
                                            if (Messages.CannotAddTreeInEditMode.Post(doc, out newTreeId))
                                            {
                                                // Accepting keeps the tree and gives up assembly
                                                // creation for this session; the flag reaches
                                                // RunAssemblyCreating as the disassemble request.
                                                isCanceledPickMode = true;
                                                if (ApplicationSettings.ViewDataModel.IsCreateAssemblyIsNeeded)
                                                {
                                                    ApplicationSettings.ViewDataModel.IsCreateAssemblyIsNeeded = false;
                                                }
                                                // The panel is turned off only while the list still
                                                // overlaps another assembly; if the overlap is gone
                                                // the panel keeps its state.
                                                if (AssemblyBL.CheckIfElementsInOtherAssemblies(doc, ApplicationSettings.SelectedElmnts.Trees, assemblyInst))
                                                {
                                                    ApplicationSettings.ViewDataModel.IsCreateAssembliesPanelIsEnabled = false;
                                                }
                                            }
                                            else
                                            {
                                                // When the user rejects the pick, the tree, or the
                                                // line-scatter trees added with it, are removed
                                                // again. A tree created by the message prompt is
                                                // deleted, and if that delete fails it is rolled
                                                // back silently.
                                                if (ordedList != null)
                                                {
                                                    // Example: with 3 trees before the pick and 4 line
                                                    // scatter trees appended, Count is 7 and
                                                    // RemoveRange(3, 4) leaves the original 3.
                                                    ApplicationSettings.SelectedElmnts.Trees.RemoveRange(ApplicationSettings.SelectedElmnts.Trees.Count - ordedList.Count, ordedList.Count);
                                                }
                                                else
                                                {
                                                    ApplicationSettings.SelectedElmnts.Trees.Remove(ApplicationSettings.NextElmnt.UniqueId);
                                                }
                                                if (newTreeId != null)
                                                {
                                                    using (Transaction tr = new Transaction(doc))
                                                    {
                                                        tr.Start("Delete bad tree!");
                                                        try
                                                        {
                                                            doc.Delete(newTreeId);
                                                            tr.Commit();
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            tr.RollBack();
                                                        }
                                                    }
                                                }
                                                // Skips the spline rebuild below, so after a
                                                // rejection the spline stays as it was before the
                                                // pick.
                                                continue;
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    if (AssemblyBL.CheckIfElementsInOtherAssemblies(doc, ApplicationSettings.SelectedElmnts.Trees, assemblyInst))
                                    {
                                        // Without assembly creation the panel only tracks overlap:
                                        // off while any selected tree belongs to another assembly,
                                        // on otherwise.
                                        ApplicationSettings.ViewDataModel.IsCreateAssembliesPanelIsEnabled = false;
                                    }
                                    else
                                    {
                                        ApplicationSettings.ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
                                    }
                                }

                            }
                            else
                            {
                                // Picking a tree that is already selected removes it, so each pick
                                // toggles a tree in or out of the connection.
                                ApplicationSettings.SelectedElmnts.Trees.Remove(ApplicationSettings.NextElmnt.UniqueId);
                                // Below two trees no spline can exist, so the group is rolled
                                // back, undoing every rebuild of this session, and the list
                                // returns to its starting state.
                                if (ApplicationSettings.SelectedElmnts.Trees.Count < 2)
                                {
                                    transGroup.RollBack();
                                    isCanceledPickMode = false;
                                    if (plants != null)
                                    {
                                        // In edit mode the stored trees come back; the panel is
                                        // re-enabled only when no assembly is being created in
                                        // edit mode.
                                        ApplicationSettings.SelectedElmnts.Trees = plants.ToList();
                                        if (ApplicationSettings.CreateInEditMode == CreateAssemblyInEditMode.None)
                                        {
                                            ApplicationSettings.ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
                                        }
                                    }
                                    else
                                    {
                                        ApplicationSettings.SelectedElmnts.Trees = new List<string>();
                                        ApplicationSettings.ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
                                    }

                                    // CurSpl goes back to the original spline id (null in plain
                                    // pick mode), because any spline built in the rolled-back
                                    // group no longer exists.
                                    ApplicationSettings.CurSpl = (curSpl.newSpline, ApplicationSettings.ViewDataModel.ConnectionLineType, ApplicationSettings.ViewDataModel.FlipArcType);
                                    // A new group is started at once so the next picks are again
                                    // collected for rollback.
                                    transGroup.Start("canceled transaction");
                                }
                                else
                                {
                                    if (AssemblyBL.CheckIfElementsInOtherAssemblies(doc, ApplicationSettings.SelectedElmnts.Trees, assemblyInst))
                                    {
                                        ApplicationSettings.ViewDataModel.IsCreateAssembliesPanelIsEnabled = false;
                                    }
                                    else
                                    {
                                        // Once the remaining trees no longer overlap another
                                        // assembly, an earlier acceptance of the message is
                                        // forgotten and the message can be posted again.
                                        isCanceledPickMode = false; // Task-34
                                        ApplicationSettings.ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
                                    }
                                }
                            }

                            // With two or more trees the spline is rebuilt after every change,
                            // inside the open group.
                            if (ApplicationSettings.SelectedElmnts.Trees.Count > 1)
                            {
                                using (Transaction tr = new Transaction(doc))
                                {
                                    tr.Start("Create Group Tree Spline");
                                    // The spline is built at the highest tree elevation; for trees
                                    // at Z 0, 3.5 and 1.2 the level is 3.5.
                                    var level = ApplicationSettings.SelectedElmnts.Trees.Select(x => doc.GetElement(x)).Select(x => x.Location).Cast<LocationPoint>().Select(x => x.Point).Max(x => x.Z);
                                    // BuildPlantingGroup gets the current spline id and returns
                                    // the tuple that becomes CurSpl, so later passes and the
                                    // caller see the rebuilt spline.
                                    ApplicationSettings.CurSpl = Main.BuildPlantingGroup(doc, ApplicationSettings.SelectedElmnts.Trees, ApplicationSettings.CurSpl.newSpline, level, true);
                                    tr.Commit();
                                }
                            }
                        }
                        catch (Exception ex) // - if tree selection did not pass, breakes & stays prev. state OR - RB the External quit
                        {
                            bool isItReloadSplineFirstState = false; // - if approp plant was last one in 'Disassemble' (needs to append at: (1./2.)) (Reload approp SPLINE and case): 
                            // A pending spline recreation means the exception must not end the
                            // loop; the next pass takes the else branch and rebuilds the spline.
                            if (ApplicationSettings.NeedToRecreateSpline == NeedToRecreateSpline.RecreateSpline)
                            {
                                isItReloadSplineFirstState = true;
                            }

                            if (!isItReloadSplineFirstState)
                            {
                                // Only an abort, recognised by its message text, ends the loop;
                                // any other exception leaves the loop running and the pick prompt
                                // reopens.
                                if (ex.Message == ("The user aborted the pick operation"))
                                {
                                    // Only plain pick mode changes the state: PickTree falls back
                                    // to Wait and ResetPickTree restarts PickTree; edit mode
                                    // leaves the state to its caller.
                                    if (splineId == null)
                                    {
                                        switch (ApplicationSettings.CurrentState)
                                        {
                                            case RequestId.PickTree:
                                                ApplicationSettings.CurrentState = RequestId.Wait;
                                                break;
                                            case RequestId.ResetPickTree:
                                                ApplicationSettings.CurrentState = RequestId.PickTree;
                                                break;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Resets the recreation request to the enum's default before rebuilding, so
                    // the next pass returns to picking.
                    ApplicationSettings.NeedToRecreateSpline = default;
                    // Rebuilds the spline for the current list with the same level rule as the
                    // pick branch: the highest Z among the trees.
                    if (ApplicationSettings.SelectedElmnts.Trees.Count > 1)
                    {
                        using (Transaction tr = new Transaction(doc))
                        {
                            tr.Start("Create Group Tree Spline");
                            var level = ApplicationSettings.SelectedElmnts.Trees.Select(x => doc.GetElement(x)).Select(x => x.Location).Cast<LocationPoint>().Select(x => x.Point).Max(x => x.Z);
                            ApplicationSettings.CurSpl = Main.BuildPlantingGroup(doc, ApplicationSettings.SelectedElmnts.Trees, ApplicationSettings.CurSpl.newSpline, level, true);
                            tr.Commit();
                        }
                    }
                }
            }

            // Assimilate merges the group's committed transactions into one undo step; after a
            // rollback with no restart the group is no longer started and is only disposed.
            if (transGroup.HasStarted())
            {
                transGroup.Assimilate();
            }
            transGroup.Dispose();
            // True only when the cannot-add message was accepted and not later cleared by removing
            // overlapping trees.
            return isCanceledPickMode;
        }
        // - ModeCreateConnection
        public static void PlaceTreeMode(UIDocument uidoc, Document doc, (string newSpline, ConnectionLineType curConnectionType, string curFlipType) curSpline, AssemblyInstance assemblyInstance)
        {
            // The connection tab stays locked while the placement prompt is open and is unlocked
            // once the placed trees have been stored.
            ApplicationSettings.ViewDataModel.IsCreateConnectionTabIsEnabled = false;
            ApplicationSettings.EscCount = EscCount.OneEsc;
            // A family change restarts placement without losing the trees already placed; only a
            // fresh placement clears the selection.
            if (ApplicationSettings.CurrentState != RequestId.ChangeFamilyPlaceTree && ApplicationSettings.CurrentState != RequestId.ChangeFamilyAddTree)
            {
                ApplicationSettings.ResetElementsSettings();

                if (assemblyInstance != null)
                {
                    // An assembly passed in, as from AddTreeMode, is kept so that later assembly
                    // creation can use it.
                    ApplicationSettings.AsmblIns = assemblyInstance;
                }
            }
            else
            {
                if (ApplicationSettings.CurrentState == RequestId.ChangeFamilyPlaceTree)
                {
                    // After a family change the state goes back to the matching placement state,
                    // so cancelling later maps it as usual.
                    ApplicationSettings.CurrentState = RequestId.PlaceTree;
                }
                else // - ChangeFamilyAddTree
                {
                    // - here we don't reset Elements Settings but set that the picked element is the spline
                    // for some reason in the the 'AddTree' mode it's default
                    ApplicationSettings.CurrentState = RequestId.AddTree;
                }
            }

            // UpdateElements stays at None while placing and is set back to Working before the
            // next request.
            ApplicationSettings.UpdateElements = UpdateElements.None;

            // Marks placement as running for the span of the prompt; it is set back to None right
            // after the prompt ends.
            ApplicationSettings.PlaceAndConnect = PlaceAndConnect.Working;

            string[] storedFamilies = null;
            var newSplIt = (newSpline: (string)null, curConnectionType: ConnectionLineType.None, curFlipType: string.Empty);

            // An existing connection loads its stored trees so new instances are added to them
            // instead of starting a new list.
            if (curSpline.newSpline != string.Empty)
            {
                // The create-assemblies panel is on for ordinary placement and off when an
                // assembly is being created in edit mode.
                if (ApplicationSettings.CreateInEditMode == CreateAssemblyInEditMode.None)
                {
                    ApplicationSettings.ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
                }
                else
                {
                    ApplicationSettings.ViewDataModel.IsCreateAssembliesPanelIsEnabled = false;
                }

                // The NewSpline schema holds, per spline, the map from tree UniqueId to its order
                // index.
                Schema storage = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewSpline);
                var fieldPlant = storage.GetField("treesIdsAndOrdInds");
                var fieldNewPlant = storage.GetField("endSpltCoords");
                var fieldLineStyle = storage.GetField("generalSplineType");

                if (doc.GetElement(curSpline.newSpline) is CurveElement curSplineElement)
                {
                    // The UI takes on the line style of the spline being extended.
                    ApplicationSettings.ViewDataModel.LineStyleId = curSplineElement.LineStyle.Id;
                    if ((curSplineElement.GetEntity(storage)).Schema != null)
                    {
                        Entity entity = curSplineElement.GetEntity(storage);
                        // Sorting by the stored index gives the connection order; for {a: 2, b: 0,
                        // c: 1} the array is b, c, a.
                        storedFamilies = entity.Get<IDictionary<string, int>>(fieldPlant).OrderBy(x => x.Value).Select(x => x.Key).ToArray();
                        var newSpline = curSplineElement.UniqueId;
                        // The spline tuple takes the line type and flip currently set in the UI,
                        // not the values stored on the spline.
                        newSplIt = (newSpline, ApplicationSettings.ViewDataModel.ConnectionLineType, ApplicationSettings.ViewDataModel.FlipArcType);
                    }
                }
            }

            if (storedFamilies != null)
            {
                // Trees placed next are added to this list, so the stored trees keep their order
                // in front.
                ApplicationSettings.SelectedElmnts.Trees = storedFamilies.ToList();
                if (newSplIt.newSpline != null)
                {
                    ApplicationSettings.CurSpl = newSplIt;
                }
            }
            
            try
            {
                // The prompt lets the user place instances of the chosen type until they cancel;
                // ending the prompt throws, and the catch maps the state.
                uidoc.PromptForFamilyInstancePlacement((FamilySymbol)uidoc.Document.GetElement(ApplicationSettings.ViewDataModel.TypeItem.SymbId));
            }
            catch (Exception expDt)
            {
                // - while no picked trees we need to stay here or to "PickCurve"
                if (ApplicationSettings.CurrentState == RequestId.PlaceTree)
                {
                    // A plain placement falls back to Wait; ResetPlaceTree restarts placement. The
                    // first branch runs before the second, so a state set to Wait is not
                    // reconsidered.
                    ApplicationSettings.CurrentState = RequestId.Wait;
                }
                if (ApplicationSettings.CurrentState == RequestId.ResetPlaceTree)
                {
                    ApplicationSettings.CurrentState = RequestId.PlaceTree;
                }
            }
            ApplicationSettings.PlaceAndConnect = PlaceAndConnect.None;
            // Storage is written only when a spline exists, that is, when the placed trees were
            // connected during the prompt.
            if (ApplicationSettings.CurSpl.newSpline != null)
            {
                if (ApplicationSettings.TransactionOperationType != TransactionOperationType.Rollback)
                {
                    // Saves the final tree order and connection type onto the spline, then marks
                    // it as the group's spline.
                    StorageUtils.SetStorage(doc, ApplicationSettings.CurSpl.newSpline, ApplicationSettings.SelectedElmnts.Trees, true);
                    StorageUtils.SetConnectionTypeToSpline(doc, ApplicationSettings.CurSpl, true);
                    ApplicationSettings.SelectedElmnts.SplineId = ApplicationSettings.CurSpl;

                    bool isCreated = false;
                    if (storedFamilies != null)
                    {
                        try
                        {
                            // isCreated is true only when the trees are unchanged and in the same
                            // order; it is passed to assembly creation as the skip-dialog flag.
                            if (storedFamilies.SequenceEqual(ApplicationSettings.SelectedElmnts.Trees))
                            {
                                isCreated = true;
                            }
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                    // The result replaces AsmblIns, so it becomes null whenever no assembly was
                    // created.
                    ApplicationSettings.AsmblIns = RunAssemblyCreating(doc, ApplicationSettings.SelectedElmnts, ApplicationSettings.AsmblIns, false, isCreated);
                }
            }
            // Unlocks the connection tab and resumes element updates before handing the state to
            // the form.
            ApplicationSettings.ViewDataModel.IsCreateConnectionTabIsEnabled = true;

            ApplicationSettings.UpdateElements = UpdateElements.Working;
            ApplicationFacade.MyForm.MakeRequest(ApplicationSettings.CurrentState);
        }
        /// <summary>
        /// Lets the user pick line scatter assemblies in the active view and builds a connecting
        /// spline through the members of the last one picked.
        /// </summary>
        public static void LineScatterGroupMode(UIDocument uidoc)
        {
            Document doc = uidoc.Document;
            Schema scatterLineStorageSchema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);
            // Only the line scatter assemblies found in the active view can be picked.
            List<string> trees = AssemblyBL.GetLineScatterAssemblyUniqueIds(doc, doc.ActiveView.Id);
            TreeSelectionFilter filterAssm = new TreeSelectionFilter(SelectionMode.LineScatter, trees);

            // newSplIt keeps the last built spline so its storage can be written when the user
            // leaves the mode.
            var assembly = default(AssemblyInstance);
            var newSplIt = (newSpline: (string)null, curConnectionType: ConnectionLineType.Line, curFlipType: string.Empty);
            var foundedFamilies = default(List<string>);
            TransactionGroup transGroup = null;
            while (true)
            {
                try
                {
                    assembly = null;
                    // A pick that is not an assembly gives null through the cast, and no spline is
                    // built for it.
                    assembly = (doc.GetElement(uidoc.Selection.PickObject(ObjectType.Element, filterAssm, Localizer.Translate("Select Line Scatter assembly for edit.")).ElementId)) as AssemblyInstance;
                    // The group is created lazily on the first successful pick; an aborted first
                    // pick leaves it null, and the catch then skips the merge.
                    if (transGroup == null)
                    {
                        transGroup = new TransactionGroup(doc);
                    }
                    if (!transGroup.HasStarted())
                    {
                        transGroup.Start("Canceled Transactions!");
                    }
                    else
                    {
                        // Each new pick rolls back the previous pick's spline, so only the spline
                        // of the latest assembly survives; picking A then B leaves only B's
                        // spline.
                        transGroup.RollBack();
                        transGroup = new TransactionGroup(doc);
                        transGroup.Start("Canceled Transactions!");
                    }

                    if (assembly != null)
                    {
                        // The assembly's members become the ordered tree list for the spline.
                        foundedFamilies = assembly.GetMemberIds().Select(x => doc.GetElement(x)).Select(x => x.UniqueId).ToList();
                        // As in the pick mode, the spline sits at the highest member elevation.
                        var level = foundedFamilies.Select(x => doc.GetElement(x)).Select(x => x.Location).Cast<LocationPoint>().Select(x => x.Point).Max(x => x.Z);
                        using (Transaction tr = new Transaction(doc))
                        {
                            tr.Start("Create Group Tree Spline");
                            newSplIt = Main.BuildPlantingGroup(doc, foundedFamilies, newSplIt.newSpline, level, true);
                            // The assembly's shape storage is marked "Stored" in the same
                            // transaction as the spline, so a rollback removes both.
                            StorageUtils.StorageShapes(doc, scatterLineStorageSchema, assembly, "Stored", true);
                            tr.Commit();
                        }
                    }
                }

                catch (Exception ex)
                {
                    // Leaving the mode keeps the last spline: its tree order and connection type
                    // are written inside the still open group, and the group is merged.
                    if (transGroup != null)
                    {
                        if (transGroup.HasStarted())
                        {
                            if (foundedFamilies != null)
                            {
                                if (foundedFamilies.Any())
                                {
                                    if (newSplIt.newSpline != null)
                                    {
                                        // A null or empty spline id means no spline was built, so
                                        // no storage is written.
                                        if (newSplIt.newSpline != string.Empty)
                                        {
                                            StorageUtils.SetStorage(doc, newSplIt.newSpline, foundedFamilies, true);
                                            StorageUtils.SetConnectionTypeToSpline(doc, newSplIt, true);
                                        }
                                    }


                                }
                            }
                            transGroup.Assimilate();
                        }
                    }

                    // If another state was requested or the app is exiting, that state is
                    // forwarded; otherwise the mode falls back to Wait.
                    if (ApplicationSettings.CurrentState != RequestId.LineScatterGroup || ApplicationSettings.GlobalType == GlobalType.Exit)
                    {
                        ApplicationFacade.MyForm.MakeRequest(ApplicationSettings.CurrentState);
                    }
                    else
                    {
                        ApplicationSettings.CurrentState = RequestId.Wait;
                        ApplicationFacade.MyForm.MakeRequest(RequestId.Wait);
                    }
                    // Any exception, including an aborted pick, ends this mode after the state is
                    // forwarded.
                    break;
                }
            }
        }
        /// <summary>
        /// Offers to delete every connection spline in the document, then returns to Wait unless
        /// disassembly was requested.
        /// </summary>
        public static void DeleteConnections(UIDocument activeUIDocument)
        {
            Document doc = activeUIDocument.Document;

            List<string> bondSplineListWithChild = null;

            List<string> splines = ConnectionBL.GetAllSplines(doc, null);

            if (splines.Any())
            {
                // Ids that no longer resolve to elements are dropped; the dialog is shown only if
                // at least one spline still exists.
                bondSplineListWithChild = splines.Select(x => doc.GetElement(x)).Where(x => x != null).Select(x => x.UniqueId).ToList();
            }

            if (bondSplineListWithChild != null)
            {
                if (bondSplineListWithChild.Any())
                {
                    // The unfiltered list is passed, including ids that did not resolve.
                    ConnectionBL.DeleteWithDialog(doc, splines, TaskDialogMessages.ManyConnections);
                }
            }
            // A pending disassembly request is kept and forwarded; any other state becomes Wait.
            if (ApplicationSettings.CurrentState == RequestId.DisassembleMode)
            {
                ApplicationFacade.MyForm.MakeRequest(ApplicationSettings.CurrentState);
            }
            else
            {
                ApplicationSettings.CurrentState = RequestId.Wait;
                ApplicationFacade.MyForm.MakeRequest(ApplicationSettings.CurrentState);

            }

        }
        /// <summary>
        /// Copies the connection splines found for the active view into it, lets the user mark some
        /// of them blue, then keeps the marked ones, all of them or none, depending on
        /// FindExistingMode.
        /// </summary>
        public static void FindExisting(UIDocument uidoc)
        {
            Document doc = uidoc.Document;
            // Everything this mode creates is rolled back unless the user chooses ShowSelected or
            // ShowAll.
            TransactionGroup transGroup = new TransactionGroup(doc);
            transGroup.Start("detect");
            // The loop below leaves only when FindExistingMode changes, the state changes or the
            // app exits, so it is reset first.
            ApplicationSettings.FindExistingMode = FindExistingMode.None;

            List<string> splnLst = ConnectionBL.GetAllSplinesFindExisting(doc, doc.ActiveView.Id);

            if (splnLst.Count > 0)
            {
                List<string> newSplnLst;
                using (Transaction tr = new Transaction(doc))
                {
                    tr.Start("Create separate splines for this view!");
                    // Builds view-specific copies of the found splines; later picks and deletions
                    // act only on these copies.
                    newSplnLst = StorageUtils.CreateSplinesForThisView(doc, splnLst, true, doc.ActiveView);
                    tr.Commit();
                }

                // When none of the found splines could be created in this view, the group is
                // rolled back.
                if (newSplnLst.Count > 0)
                {
                    // Only the copied splines can be picked.
                    TreeSelectionFilter filter = new TreeSelectionFilter(SelectionMode.Spline, newSplnLst);
                    List<string> selSpln = new List<string>();
                    while (true)
                    {
                        try
                        {
                            // The picked spline is marked blue once; picking it again is ignored,
                            // so selSpln holds each spline at most once.
                            string splnId = doc.GetElement(uidoc.Selection.PickObject(ObjectType.Element, filter, Localizer.Translate("Pick one tree on connecting line for coloring."))).UniqueId;

                            if (!selSpln.Contains(splnId))
                            {
                                selSpln.Add(splnId);
                                using (Transaction tr = new Transaction(doc))
                                {
                                    tr.Start("Change color of line!");
                                    ConnectionBL.ChangeLineColor(doc, splnId, ChangeLineColor.Blue);
                                    tr.Commit();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An abort or other exception reopens the prompt unless a show mode
                            // was chosen, another state was requested or the app is exiting.
                            if (ApplicationSettings.FindExistingMode != FindExistingMode.None || ApplicationSettings.CurrentState != RequestId.FindExisting || ApplicationSettings.GlobalType == GlobalType.Exit)
                            {

                                ApplicationFacade.MyForm.MakeRequest(ApplicationSettings.CurrentState);
                                break;
                            }
                        }
                    }

                    // Reached only after the loop breaks, so the mode or state set by the UI
                    // decides what survives.
                    switch (ApplicationSettings.FindExistingMode)
                    {
                        case FindExistingMode.None:
                            // With no show mode the group is rolled back, removing the copies and
                            // their colouring.
                            transGroup.RollBack();
                            transGroup.Dispose();
                            ApplicationSettings.ViewDataModel.IsDefaultPanelIsEnabled = Visibility.Visible;
                            break;

                        case FindExistingMode.ShowSelected:
                            using (Transaction tr = new Transaction(doc))
                            {
                                tr.Start("Delete all unused splines!");
                                // Clears the blue overrides, then deletes every copy that was not
                                // picked, so only the selected connections remain in this view.
                                ConnectionBL.ResetDefaultGraphicOverride(doc, newSplnLst);
                                ConnectionBL.DeleteUnnecessarySplines(doc, newSplnLst.Except(selSpln).Select(x => doc.GetElement(x).Id).ToList());
                                tr.Commit();
                            }
                            // Reset so the next FindExisting run starts with the pick loop open.
                            ApplicationSettings.FindExistingMode = FindExistingMode.None;
                            transGroup.Assimilate();
                            transGroup.Dispose();
                            break;

                        case FindExistingMode.ShowAll:
                            using (Transaction tr = new Transaction(doc))
                            {
                                tr.Start("Delete all unused splines!");
                                // Keeps every copied spline and only clears the blue marking.
                                ConnectionBL.ResetDefaultGraphicOverride(doc, newSplnLst);
                                tr.Commit();
                            }
                            transGroup.Assimilate();
                            transGroup.Dispose();
                            break;
                    }
                }
                else
                {
                    // None of the splines could be copied into this view, so nothing is kept and
                    // the mode returns to Wait.
                    transGroup.RollBack();
                    transGroup.Dispose();
                    ApplicationSettings.CurrentState = RequestId.Wait;
                    ApplicationFacade.MyForm.MakeRequest(ApplicationSettings.CurrentState);
                    ApplicationSettings.ViewDataModel.IsDefaultPanelIsEnabled = Visibility.Visible;
                }
            }
            else
            {
                // No connection splines exist for this view, so the mode ends at once and returns
                // to Wait.
                transGroup.RollBack();
                transGroup.Dispose();
                ApplicationSettings.CurrentState = RequestId.Wait;
                ApplicationFacade.MyForm.MakeRequest(ApplicationSettings.CurrentState);
                ApplicationSettings.ViewDataModel.IsDefaultPanelIsEnabled = Visibility.Visible;
            }
        }
        /// <summary>
        ///  /////////////////////////////////////////////////////////////////////// SECOND MODE CREATE CONNECTION MODES ///////////////////////////////////////////////////////////////////////
        /// </summary>
        /// <param name="activeUIDocument"></param>
        public static void AddTreeMode(UIDocument activeUIDocument)
        {
            // Runs after WaitMode has stored the picked spline in CurSpl; with none stored it only
            // restores the UI.
            Document doc = activeUIDocument.Document;
            if (ApplicationSettings.CurSpl.newSpline != null)
            {
                // The spline being extended is shown in blue while new trees are placed on it.
                MakeCurSplineBlue(doc);

                ApplicationSettings.ViewDataModel.IsCreateConnectionTabIsEnabled = false;
                ApplicationSettings.ViewDataModel.TabSelectedIndex = 1;
                // Places new trees on the picked spline, keeping the assembly WaitMode found for
                // it.
                PlaceTreeMode(activeUIDocument, doc, ApplicationSettings.CurSpl, ApplicationSettings.AsmblIns);
            }
            ApplicationSettings.ViewDataModel.IsCreateConnectionTabIsEnabled = true;
            ApplicationSettings.ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
            // Clears the highlight on the current and previous splines once placement ends.
            ResetDefaultGraphics(doc);
            if (ApplicationSettings.CurrentState == RequestId.AddTree)
            {
                // Only the AddTree state falls back to Wait; any other state requested meanwhile
                // is forwarded unchanged.
                ApplicationSettings.CurrentState = RequestId.Wait;
            }
            ApplicationFacade.MyForm.MakeRequest(ApplicationSettings.CurrentState);
        }
        /// <summary>
        /// Edit actual path by moving "green" trees on it
        /// </summary>
        /// <param name="activeUIDocument"></param>
        public static void EditConnectionMode(UIDocument activeUIDocument)
        {
            // Needs the spline stored by WaitMode; without one the mode only restores panels and
            // graphics.
            Document doc = activeUIDocument.Document;
            #region Note
            // MakeCurSplineBlue(doc) - to allow you "selecting a new tree that connects to a certain line to put off the UI panel and move it to a new one"
            // In order to eliminate the possibility of doubling of the corresponding spline, it is colored differently, so that it does not get involved in connecting lines
            #endregion
            if (ApplicationSettings.CurSpl.newSpline != null)
            {
                MakeCurSplineBlue(doc);

                ApplicationSettings.ViewDataModel.IsPlaceAndConnectTabIsEnabled = false;
                ApplicationSettings.ViewDataModel.IsFlipArcsPanelIsEnabled = Visibility.Visible; // Task-38. Enable buttons for all cases except LineScatter group
                // Reopens tree picking on the stored spline with its trees preloaded, so picks add
                // or remove trees from the existing connection.
                PlaceTreeModeWaitMode(activeUIDocument, doc, ApplicationSettings.CurSpl, ApplicationSettings.AsmblIns);
            }
            // Panels locked during editing are re-enabled however the edit ended.
            ApplicationSettings.ViewDataModel.IsPlaceAndConnectTabIsEnabled = true;
            ApplicationSettings.ViewDataModel.IsDefaultPanelIsEnabled = Visibility.Visible;
            ApplicationSettings.ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
            ResetDefaultGraphics(doc);
            if (ApplicationSettings.CurrentState == RequestId.EditConnection)
            {
                // Only the EditConnection state falls back to Wait; other requested states pass
                // through.
                ApplicationSettings.CurrentState = RequestId.Wait;
            }
            ApplicationFacade.MyForm.MakeRequest(ApplicationSettings.CurrentState);
        }
        public static void DeleteConnectionMode(UIDocument activeUIDocument)
        {
            // Deletes the spline picked in WaitMode after confirmation, then returns to Wait.
            Document doc = activeUIDocument.Document;

            // CurSpline is null or empty when nothing was picked in WaitMode. An id that does not
            // resolve makes GetElement return null, and the next line throws.
            if (!string.IsNullOrEmpty(ApplicationSettings.CurSpline))
            {
                // Deletion goes through the confirmation dialog used for a single connection.
                ConnectionBL.DeleteWithDialog(doc, new List<string> { doc.GetElement(ApplicationSettings.CurSpline).UniqueId }, TaskDialogMessages.OneConnection);
            }

            // The panel is re-enabled and the highlight cleared whether or not the spline was
            // deleted.
            ApplicationSettings.ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
            ResetDefaultGraphics(doc);
            if (ApplicationSettings.CurrentState == RequestId.DeleteConnection)
            {
                ApplicationSettings.CurrentState = RequestId.Wait;
            }
            ApplicationFacade.MyForm.MakeRequest(ApplicationSettings.CurrentState);
        }
        /// <summary>
        /// Default mode: lets the user pick a connection spline, shows it in blue and loads its
        /// line type and flip into the UI, until another state is requested.
        /// </summary>
        public static void WaitMode(UIDocument uidoc)
        {
            var doc = uidoc.Document;

            // Both resets run before the loop so no spline or tree from an earlier mode is kept.
            ApplicationSettings.ResetWaitModeSettings();
            ApplicationSettings.ResetElementsSettings();

            // currSpline is the highlighted spline and prewSpline the one before it, so the old
            // highlight can be cleared when another spline is picked.
            string currSpline = string.Empty;
            string prewSpline = string.Empty;

            List<string> connectedSplines = null;
            AssemblyInstance assemblyInstance = null;

            List<string> splines = ConnectionBL.GetAllSplines(doc, null);
            if (splines.Any())
            {
                // Ids that do not resolve are dropped; only this filtered list decides whether
                // spline picking is offered.
                connectedSplines = splines.Select(x => doc.GetElement(x)).Where(x => x != null).Select(x => x.UniqueId).ToList();
            }

            bool isItFinded = false;

            while (true)
            {
                try
                {
                    isItFinded = false;

                    bool isNoConnSplines = false;
                    if (connectedSplines != null)
                    {
                        if (connectedSplines.Any())
                        {
                            // isNoConnSplines is true when connections exist, and only then is the
                            // spline prompt shown.
                            isNoConnSplines = true;
                        }
                    }

                    if (isNoConnSplines)
                    {
                        isItFinded = true;
                        // The filter is built from the unfiltered list of splines.
                        TreeSelectionFilter treeConnectionFilter = new TreeSelectionFilter(SelectionMode.Spline, splines);
                        currSpline = doc.GetElement(uidoc.Selection.PickObject(ObjectType.Element, treeConnectionFilter, Localizer.Translate("pick a selecting line"))).UniqueId;
                        // Switches to the first tab and the edit panel, and locks the assembly and
                        // connection-mode panels while a spline is selected.
                        ApplicationSettings.ViewDataModel.TabSelectedIndex = 0;

                        ApplicationSettings.ViewDataModel.IsEditConnectionPanelIsEnabled = Visibility.Visible;
                        ApplicationSettings.ViewDataModel.IsCreateAssembliesPanelIsEnabled = false;
                        ApplicationSettings.ViewDataModel.IsConnectionsModePanelEnabled = false;

                        var ElemCurve = doc.GetElement(currSpline);

                        // get data from storage for lineStyle (Task-16)
                        var storage = TestTreeApp.Common.StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewSpline);
                        var fieldLineStyle = storage.GetField("generalSplineType");
                        var fieldFlipType = storage.GetField("generalSplineColumnType");
                        if (storage != null)
                        {
                            // Only splines carrying an entity of the NewSpline schema update the
                            // UI; others keep the current line type and flip.
                            if (ElemCurve.GetEntity(storage).Schema != null)
                            {
                                Entity entity = ElemCurve.GetEntity(storage);

                                string connTypeString = entity.Get<string>(fieldLineStyle);
                                string flTypeString = entity.Get<string>(fieldFlipType);

                                // The stored line-type string is turned into the enum before it
                                // reaches the view model.
                                var connType = TestTreeApp.UsersWindowWPF.MVVM.ViewModel.GetConnectionLineTypeFromString(connTypeString);
                                ApplicationSettings.ViewDataModel.ConnectionLineType = connType;
                                ApplicationSettings.ViewDataModel.FlipArcType = flTypeString;
                            }
                        }

                        using (Transaction transaction = new Transaction(doc))
                        {
                            transaction.Start("Changing colors for spline.");
                            // Clears the previous highlight and marks the new spline; on the first
                            // pick prewSpline is an empty string.
                            ConnectionBL.ResetDefaultGraphicOverride(doc, new List<string> { prewSpline });
                            ConnectionBL.ChangeLineColor(doc, currSpline, ChangeLineColor.Blue);

                            // The programmatic flag is raised only around the view-model changes
                            // below and is cleared again before commit, and also in the catch if
                            // an exception interrupts it.
                            ApplicationSettings.ChangedProgrammatically = FamilyChangedProgrammatically.Programmatically;
                            // in statement from line beetween manuall and not changing (to avoid double changing at 'IsEditConnectionPanelIsEnabled' & 'IsCreateAssembliesPanelIsEnabled')
                            if (AssemblyBL.CheckIfSplineInOneAssembly(doc, currSpline, out assemblyInstance))
                            {
                                // A spline whose trees form one assembly switches creation to edit
                                // mode, which PickTreeProcessor checks.
                                ApplicationSettings.ViewDataModel.IsCreateAssemblyIsNeeded = true;
                                ApplicationSettings.CreateInEditMode = CreateAssemblyInEditMode.Create;
                            }
                            else
                            {
                                ApplicationSettings.ViewDataModel.IsCreateAssemblyIsNeeded = false;
                            }
                            ApplicationSettings.ChangedProgrammatically = FamilyChangedProgrammatically.None;
                            transaction.Commit();
                        }

                        // The spline just highlighted becomes the previous one for the next pick.
                        prewSpline = currSpline;

                    }
                    if (!isItFinded)
                    {
                        ApplicationSettings.ViewDataModel.IsDefaultPanelIsEnabled = Visibility.Visible;
                        // With no connections there is nothing to pick, so this prompt only waits
                        // until it is ended and the catch decides what happens.
                        uidoc.Selection.PickObject(ObjectType.Nothing, string.Empty);
                    }


                }

                catch (Exception e)
                {
                    ApplicationSettings.ChangedProgrammatically = FamilyChangedProgrammatically.None; // Task-33

                    // Leaving Wait or exiting ends the loop and forwards the new state; an abort
                    // while still in Wait only clears the selection.
                    if (ApplicationSettings.CurrentState != RequestId.Wait || ApplicationSettings.GlobalType == GlobalType.Exit)
                    {
                        ApplicationFacade.MyForm.MakeRequest(ApplicationSettings.CurrentState);
                        break;
                    }

                    ApplicationSettings.ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
                    ApplicationSettings.ViewDataModel.IsConnectionsModePanelEnabled = true;
                    using (Transaction tr = new Transaction(doc))
                    {
                        tr.Start("RB Colored Line!");
                        // Clears both highlights, so after an abort in Wait no spline stays blue
                        // and currSpline is null.
                        ConnectionBL.ResetDefaultGraphicOverride(doc, new List<string> { prewSpline, currSpline });
                        tr.Commit();
                    }

                    prewSpline = null;
                    currSpline = null;
                    ApplicationSettings.ViewDataModel.IsDefaultPanelIsEnabled = Visibility.Visible;


                }
            }

            // These three modes act on the picked spline, so its id, the previous id and its
            // assembly are handed over; CurSpl is given the Line type and an empty flip.
            if (ApplicationSettings.CurrentState == RequestId.AddTree ||
                ApplicationSettings.CurrentState == RequestId.EditConnection ||
                ApplicationSettings.CurrentState == RequestId.DeleteConnection)
            {
                ApplicationSettings.CurSpline = currSpline;
                ApplicationSettings.PrevSpline = prewSpline;
                ApplicationSettings.CurSpl = (currSpline, ConnectionLineType.Line, string.Empty);
                ApplicationSettings.AsmblIns = assemblyInstance;
            }
            else
            {
                // Any other next state gets no spline, and both highlights are cleared.
                ApplicationSettings.ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
                using (Transaction tr = new Transaction(doc))
                {
                    tr.Start("Reset default overrides");
                    ConnectionBL.ResetDefaultGraphicOverride(doc, new List<string> { prewSpline, currSpline });
                    tr.Commit();
                }
            }

            ApplicationSettings.ViewDataModel.IsConnectionsModePanelEnabled = true;

        }
        /// <summary>
        /// Edits the trees of an existing spline: loads its stored order, runs the pick loop on it,
        /// saves the result and updates plant and line scatter shape storage.
        /// </summary>
        private static void PlaceTreeModeWaitMode(UIDocument uidoc, Document doc,
    (string newSpline, ConnectionLineType curConnectionType, string curFlipType) curSpline, AssemblyInstance assemblyInstance)
        {
            // UpdateElements stays None during the edit and is restored at the end.
            ApplicationSettings.UpdateElements = UpdateElements.None;

            var storage = TestTreeApp.Common.StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewSpline);
            Field field = storage.GetField("treesIdsAndOrdInds");

            string[] storedFamilies = null;
            if (doc.GetElement(curSpline.newSpline) is CurveElement curveElement)
            {
                // The UI takes on the line style of the spline being edited.
                ApplicationSettings.ViewDataModel.LineStyleId = curveElement.LineStyle.Id;

                // If getting spline - NewId spline
                if ((curveElement.GetEntity(storage)).Schema != null)
                {
                    Entity entity = curveElement.GetEntity(storage);
                    // Stored trees are ordered by their index, as in PlaceTreeMode.
                    storedFamilies = entity.Get<IDictionary<string, int>>(field).OrderBy(x => x.Value).Select(x => x.Key).ToArray();

                    Schema scatterLineStorageSchema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);
                    // Records the line scatter shapes linked to the stored trees before editing,
                    // so shapes of removed trees can be reset afterwards.
                    List<ElementId> storedShapes = AssemblyBL.CheckIfItsFirstPickedElementInLineScAssemblyTransforming(doc, storedFamilies.ToList());
                    // Runs the pick loop on the stored trees, with the spline id and the assembly,
                    // so picks toggle trees in the existing connection.
                    bool isCanceledPickMode = PickTreeProcessor(uidoc, doc, storedFamilies, curveElement.UniqueId, assemblyInstance);

                    // With fewer than two trees left no storage is written; shape reset below
                    // still runs.
                    if (ApplicationSettings.SelectedElmnts.Trees.Count > 1)
                    {
                        if (ApplicationSettings.TransactionOperationType != TransactionOperationType.Rollback)
                        {
                            // Storage is written with false here, while the other modes pass true.
                            StorageUtils.SetStorage(doc, ApplicationSettings.CurSpl.newSpline, ApplicationSettings.SelectedElmnts.Trees, false);
                            StorageUtils.SetConnectionTypeToSpline(doc, ApplicationSettings.CurSpl, true);
                            using (Transaction tr = new Transaction(doc))
                            {
                                tr.Start("Update storage of removed plants!");
                                Schema plantStorageSchema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewPlant);
                                Field plantField = plantStorageSchema.GetField("plantIdAndSplIds");
                                // Trees stored before but no longer selected; stored [a, b, c] and
                                // now [a, c, d] gives [b].
                                List<Element> removedPlants = storedFamilies.Except(ApplicationSettings.SelectedElmnts.Trees).Select(x => doc.GetElement(x)).ToList();
                                if (plantStorageSchema != null)
                                {
                                    if (removedPlants.Any())
                                    {
                                        // Plant storage is updated only for removed trees, using
                                        // the current spline id.
                                        StorageUtils.UpdatePlantStorage(plantStorageSchema, plantField, removedPlants, ApplicationSettings.CurSpl.newSpline);
                                    }
                                }
                                tr.Commit();
                            }
                            ApplicationSettings.SelectedElmnts.SplineId = ApplicationSettings.CurSpl;

                            bool isCreated = false;
                            if (storedFamilies != null)
                            {
                                try
                                {
                                    // isCreated is true only for an unchanged tree list in the
                                    // same order and is passed as the skip-dialog flag.
                                    if (storedFamilies.SequenceEqual(ApplicationSettings.SelectedElmnts.Trees))
                                    {
                                        isCreated = true;
                                    }
                                }
                                catch (Exception ex)
                                {

                                }
                            }
                            // The returned assembly is not kept, so AsmblIns is unchanged here.
                            RunAssemblyCreating(doc, ApplicationSettings.SelectedElmnts, assemblyInstance, isCanceledPickMode, isCreated);

                            if (scatterLineStorageSchema != null)
                            {
                                // Line scatter elements among the trees now on the spline get
                                // their shape storage marked "Stored", one transaction each.
                                List<ElementId> pickedShapes = AssemblyBL.CheckIfItsFirstPickedElementInLineScAssembly(doc, ApplicationSettings.SelectedElmnts.Trees);
                                if (pickedShapes != null)
                                {
                                    if (pickedShapes.Any())
                                    {
                                        foreach (var item in pickedShapes)
                                        {
                                            Element newFamily = doc.GetElement(item);
                                            using (Transaction tr = new Transaction(doc))
                                            {
                                                tr.Start("Creating shape for a stored family!");
                                                StorageUtils.StorageShapes(doc, scatterLineStorageSchema, newFamily, "Stored", true);
                                                tr.Commit();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Shapes linked before the edit but not now have their storage cleared to an
                    // empty string.
                    if (storedShapes != null)
                    {
                        if (storedShapes.Any())
                        {
                            if (scatterLineStorageSchema != null)
                            {
                                List<ElementId> shapesToReset = new List<ElementId>();
                                shapesToReset.AddRange(storedShapes);
                                List<ElementId> currentShapes = AssemblyBL.CheckIfItsFirstPickedElementInLineScAssemblyTransforming(doc, ApplicationSettings.SelectedElmnts.Trees);
                                if (currentShapes != null)
                                {
                                    if (currentShapes.Any())
                                    {
                                        // If the current trees still link to shapes, only the
                                        // difference is reset; stored [s1, s2] and current [s2]
                                        // resets s1. If none are linked now, all stored shapes are
                                        // reset.
                                        shapesToReset = new List<ElementId>();
                                        shapesToReset.AddRange(storedShapes.Except(currentShapes));
                                    }
                                }
                                foreach (var item in shapesToReset)
                                {
                                    Element oldFamily = doc.GetElement(item);
                                    using (Transaction tr = new Transaction(doc))
                                    {
                                        tr.Start("Resetting shape for a removed family!");
                                        StorageUtils.StorageShapes(doc, scatterLineStorageSchema, oldFamily, string.Empty, true);
                                        tr.Commit();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            ApplicationSettings.UpdateElements = UpdateElements.Working;
        }
        /// <summary>
        /// Repeatedly lets the user pick an assembly, creates a tag near it and lets them drag its
        /// elbow and head, until the state changes or the pick is aborted.
        /// </summary>
        public static void PlaceTagMode(UIDocument uidoc)
        {
            Document doc = uidoc.Document;
            while (true)
            {
                try
                {
                    Reference pickObject;
                    AssemblyInstance assemblyInsts = null;

                    ElementId tagId;
                    // Only assemblies can be picked for tagging.
                    TreeSelectionFilter filter = new TreeSelectionFilter(SelectionMode.Assembly, null);
                    pickObject = uidoc.Selection.PickObject(ObjectType.Element, filter, Localizer.Translate("Select plantings for tag..."));
                    Thread.Sleep(200);
                    // The point under the cursor at pick time is kept both as the tag's reference
                    // point and as a fallback origin.
                    var pickPoint = pickObject.GlobalPoint;

                    if (pickObject != null)
                    {
                        #region Comment
                        // here I was with variants multiply a zed from first point, but it was actually bad way, because every time we'll get another version of point (a little bit different)
                        // does you think it realy is a _lack? If task is to pick empty space for doing our tag empty space mean some space where our cursor are pointing at, not necessary
                        // somewhere far far away from trees. I get it includuing this part of logic.
                        // The second problem is that everytime we'll solidifying the tag -> price of the our X Y points will change too, because we have no way to change 
                        // the origin from the topfamily (the tag) =(          
                        // so decided achieve the same effects using family-anatomy and places the point for sliding the tag on the nearest oint of main point group 
                        #endregion

                        if (uidoc.Document.GetElement(pickObject) is AssemblyInstance assemblyInst)
                        {
                            assemblyInsts = assemblyInst;
                        }

                        // The tag is anchored to the nearest point of the assembly; when none is
                        // found the picked point is used instead.
                        XYZ originPoint = AssemblyBL.GetNearestPointFromAssembly(doc, assemblyInsts, pickPoint);

                        if (originPoint == null)
                        {
                            originPoint = pickPoint;
                        }

                        tagId = null;
                        // A null tag id skips the interactive placement and goes straight to the
                        // state check.
                        tagId = PlaceTagBL.CreateIndependentTag(doc, pickObject, originPoint, pickPoint);

                        if (tagId != null)
                        {
                            PressKeyNS.MouseHookManager mouseMoveHook = null; // we also can increase this method with some view changer (op 'inner-spaces') to resolve the oppositions between number of trees and avg. point location
                            TagPlacingFilter pickFilter = null;
                            var isLeftButtonDown = false;
                            try
                            {
                                // The mouse hook is active only while the elbow point is chosen,
                                // and its button state decides whether the head placement step
                                // follows.
                                mouseMoveHook = new MouseHookManager();
                                mouseMoveHook.Register(uidoc.Application);
                                pickFilter = new TagPlacingFilter(uidoc, tagId);
                                PlaceTagBL.GetElbowPoint(uidoc, pickFilter);
                                // The value read from IsMouseLeftButtonUp is what enables the
                                // second step.
                                isLeftButtonDown = mouseMoveHook.IsMouseLeftButtonUp;
                                mouseMoveHook.Unregister();
                            }
                            catch (Exception ex)
                            {
                                #region Note
                                // This expression is existing to close app correctly at case if eternal (WindowsForms-quit) stops the working application
                                // previously at this case, when you're quiting by WindowsForms, mouseHook were staying open
                                // we need to close it over here, because in case, if user will push the LMB we won't be able to trigger the furher statements (after exeption) so:
                                #endregion
                                mouseMoveHook.Unregister();
                            }

                            if (isLeftButtonDown)
                            {
                                try
                                {
                                    // Updates the tag's elbow from the chosen point before a new
                                    // hook and filter are set up for placing the head.
                                    PlaceTagBL.UpdateElbowTag(doc, tagId, pickObject);

                                    mouseMoveHook = new MouseHookManager();
                                    mouseMoveHook.Register(uidoc.Application);
                                    pickFilter = new TagPlacingFilter(uidoc, tagId);
                                    PlaceTagBL.SetTagHeadPosition(uidoc, pickFilter);

                                    mouseMoveHook.Unregister();
                                }
                                catch (Exception ex)
                                {
                                    #region Note
                                    // This expression is existing to close app correctly at case if eternal (WindowsForms-quit) stops the working application
                                    // previously at this case, when you're quiting by WindowsForms, mouseHook were staying open
                                    // we need to close it over here, because in case, if user will push the LMB we won't be able to trigger the furher statements (after exeption) so:
                                    #endregion
                                    mouseMoveHook.Unregister();
                                }
                            }
                        }
                        // After each tag the loop asks for the next assembly unless another state
                        // was requested or the app is exiting.
                        if (ApplicationSettings.CurrentState != RequestId.PlaceTag || ApplicationSettings.GlobalType == GlobalType.Exit)
                        {
                            ApplicationFacade.MyForm.MakeRequest(ApplicationSettings.CurrentState);
                            break;
                        }

                    }



                }
                catch (Exception ex)
                {
                    // An aborted pick forwards any newly requested state; otherwise the mode falls
                    // back to Wait. Either way the loop ends.
                    if (ApplicationSettings.CurrentState != RequestId.PlaceTag || ApplicationSettings.GlobalType == GlobalType.Exit)
                    {
                        ApplicationFacade.MyForm.MakeRequest(ApplicationSettings.CurrentState);
                    }
                    else
                    {
                        ApplicationSettings.CurrentState = RequestId.Wait;
                        ApplicationFacade.MyForm.MakeRequest(RequestId.Wait);
                    }
                    break;
                }
            }

        }

        /// <summary>
        /// Creates an assembly from the tree group, or disassembles the existing one
        /// </summary>
        public static AssemblyInstance RunAssemblyCreating(Document doc, TreeGroup treeGroup, AssemblyInstance existingAssembly, bool toDissasemble, bool skipAsmblDialog)
        {
            // Returns null unless a new assembly is created, including when an existing one is
            // disassembled.
            AssemblyInstance myAsmbInstance = null;
            // Creation needs the create flag set, no disassembly request and at least one tree in
            // the group.
            if (ApplicationSettings.ViewDataModel.IsCreateAssemblyIsNeeded && !toDissasemble)
            {
                if (treeGroup != null)
                {
                    if (treeGroup.Trees.Count > 0)
                    {
                        myAsmbInstance = AssemblyBL.CreateAssembly(doc, treeGroup, existingAssembly, skipAsmblDialog);
                    }
                }
            }
            // Disassembly runs only with the flag set and an existing assembly; callers pass
            // isCanceledPickMode as this flag.
            if (toDissasemble && existingAssembly != null)
            {
                AssemblyBL.RunDisassemble(doc, existingAssembly);
            }
            return myAsmbInstance;
        }
        public static void DisassembleMode(Document doc)
        {
            // Acts only on the assembly kept in AsmblIns; when none is set, nothing happens.
            if (ApplicationSettings.AsmblIns != null)
            {
                AssemblyBL.RunDisassemble(doc, ApplicationSettings.AsmblIns);
            }
        }
        public static void ResetDefaultGraphics(Document doc)
        {
            using (Transaction tr = new Transaction(doc))
            {
                tr.Start(Localizer.Translate("Resetting transparency"));
                // Clears the overrides on the current and previous splines kept from WaitMode in
                // one transaction.
                ConnectionBL.ResetDefaultGraphicOverride(doc, new List<string> { ApplicationSettings.CurSpline, ApplicationSettings.PrevSpline });
                tr.Commit();
            }
        }
        public static void MakeCurSplineBlue(Document doc)
        {
            using (Transaction tr = new Transaction(doc))
            {
                tr.Start(Localizer.Translate("Resetting transparency"));
                // Marks the spline picked in WaitMode blue, so it is told apart from the other
                // connections while it is edited.
                ConnectionBL.ChangeLineColor(doc, ApplicationSettings.CurSpline, ChangeLineColor.Blue);
                tr.Commit();
            }
        }
    }
}
