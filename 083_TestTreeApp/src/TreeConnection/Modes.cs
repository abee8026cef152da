/*
 * Runs the interactive Revit modes of the add-in. Each public method drives one selection or
 * placement loop on the active UIDocument, reads and writes the shared state imported from
 * ApplicationSettings (CurrentState, CurSpl, CurSpline, SelectedElmnts, AsmblIns and the
 * ViewDataModel flags), and usually ends by passing the next RequestId to
 * ApplicationFacade.MyForm.MakeRequest. The picking loops rely on PickObject throwing when the
 * user cancels, and each catch block uses CurrentState to decide whether to leave and which state
 * to request next. Picked plants are kept as an ordered list of unique ids, and a connection curve
 * is rebuilt from them once two or more exist. WaitMode records the clicked connection, and
 * AddTreeMode, EditConnectionMode and DeleteConnectionMode later act on it.
 */
namespace TestTreeApp.TreeConnection
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.Windows;

   using Autodesk.Revit.DB;
   using Autodesk.Revit.DB.ExtensibleStorage;
   using Autodesk.Revit.DB.Structure;
   using Autodesk.Revit.UI;
   using Autodesk.Revit.UI.Selection;

   using TestTreeApp.Common;
   using TestTreeApp.Handlers;
   using TestTreeApp.Messages;
   using TestTreeApp.PressKeyNS;
   using TestTreeApp.SelectionFilters;
   using TestTreeApp.UsersWindowWPF.MVVM.DialogView;
   using static TestTreeApp.Handlers.ApplicationSettings;

   /// <summary>
   /// Holds only static methods and no fields of its own, so all state passed between modes lives
   /// in the ApplicationSettings members imported by the using static directive. Being static also
   /// lets ResetDefaultGraphics be declared as an extension method on Document.
   /// </summary>
   public static class Modes
   {
      /// <summary>
      /// Main method of PickTree revit.ui mode
      /// </summary>
      /// <param name="uidoc">initial uidoc param</param>
      public static void PickTreeMode(
          UIDocument uidoc)
      {
         // Resets the arc flip to its default and locks the place-and-connect tab while picking
         // runs. Both are restored once picking finishes and persistence is done.
         ViewDataModel.FlipArcType = Messages.FlipArcTypeDefault;
         ViewDataModel.IsPlaceAndConnectTabIsEnabled = false;
         ViewDataModel.IsFlipArcsPanelIsEnabled = Visibility.Visible;
         UpdateElements = UpdateElements.None;

         Document document = uidoc.Document;
         List<ElementId> ids;
         Transaction trans;
         Schema assemblySchema;
         // Passing null plants, spline and assembly starts a new connection. On return,
         // SelectedElmnts.Trees and CurSpl describe what the user built, and the bool says whether
         // the user chose to go on without an assembly.
         var isAssmblCanceled = PickTreeProcessor(uidoc, document, null, null, null);

         // Persistence only happens with at least two plants, because PickTreeProcessor builds a
         // curve only once the list holds more than one id.
         if (SelectedElmnts.Trees.Count > 1)
         {
            // When the shared operation type is Rollback, nothing is written to the curve's
            // storage and no assembly is created.
            if (TransactionOperationType != TransactionOperationType.Rollback)
            {
               // Writes the ordered plant ids and then the line/arc type into the curve's storage
               // before recording the curve as the group's spline.
               document.SetStorage(CurSpl.Id, SelectedElmnts.Trees, true);
               document.SetConnectionTypeToSpline(CurSpl, true);
               SelectedElmnts.SplineId = CurSpl;
               // The existing assembly is null here, so the disassemble path in
               // RunAssemblyCreating cannot run. A cancelled assembly only suppresses creation.
               RunAssemblyCreating(document, SelectedElmnts, null, isAssmblCanceled, false);

               // LineScatter assembly
               assemblySchema = document.GetStorageIfExist(
                   false,
                   StorageMode.LineScatterAsmbl);

               // A null schema means no line-scatter storage exists in the document, so no shape
               // marks are written.
               if (assemblySchema != null)
               {
                  // Each element id returned for the final plant list gets ShapeName.ASSMBLY
                  // stored on it, one transaction per element.
                  ids = AssemblyBL.CheckIfItsFirstPickedElementInLineScAssembly(
                      document,
                      SelectedElmnts.Trees);
                  if (ids != null)
                  {
                     if (ids.Any())
                     {
                        foreach (var id in ids)
                        {
                           var shapeElmnt = document.GetElement(id);
                           // The finally block disposes the transaction even when StorageShapes
                           // throws. The exception still leaves PickTreeMode, and the UI restore
                           // that follows does not run.
                           trans = new Transaction(document);
                           try
                           {
                              trans.Start(Messages.View3DNameTransactionKey);
                              document.StorageShapes(
                                  assemblySchema,
                                  shapeElmnt,
                                  ShapeName.ASSMBLY,
                                  true);
                              trans.Commit();
                           }
                           finally
                           {
                              trans.Dispose();
                           }
                        }
                     }
                  }
               }
            }
         }

         // Return UI of main window
         ViewDataModel.IsPlaceAndConnectTabIsEnabled = true;
         // Restores the panels that were locked at the start and sets UpdateElements back to
         // Working. It then requests whatever state the picking loop left, for example Wait after
         // a cancel or PickTree after a reset.
         ViewDataModel.IsDefaultPanelIsEnabled = Visibility.Visible;
         ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
         UpdateElements = UpdateElements.Working;
         ApplicationFacade.MyForm.MakeRequest(CurrentState);
      }

      /// <summary>
      /// Main method for picking plants in PickTree revit.ui mode
      /// </summary>
      /// <param name="uidoc">initial uidoc param</param>
      /// <param name="doc">initial document param</param>
      /// <param name="plants">unique ids of the plants already in the connection</param>
      /// <param name="splineId">unique id of the edited connection line</param>
      /// <param name="assemblyInst">assembly of the edited connection</param>
      /// <returns>assemble was rejected from the list or not</returns>
      public static bool PickTreeProcessor(
                               UIDocument uidoc,
                               Document doc,
                               string[]? plants,
                               string? splineId,
                               AssemblyInstance? assemblyInst)
      {
         // tx is only another name for doc. Both are used below for the same document.
         var tx = doc;
         // Outside create-in-edit mode, the create-assemblies panel is enabled unless one of the
         // given plants already belongs to another assembly. For a new connection (plants null) it
         // is always enabled.
         if (CreateInEditMode == CreateAssemblyInEditMode.None)
         {
            bool check = false;

            if (plants != null)
            {
               var checkIfElemsInAssembl = AssemblyBL.CheckIfElementsInOtherAssemblies(tx, plants.ToList(), null);
               if (checkIfElemsInAssembl)
               {
                  check = true;
               }
            }

            if (check)
            {
               ViewDataModel.IsCreateAssembliesPanelIsEnabled = false;
            }
            else
            {
               ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
            }
         }

         // Runs before SelectedElmnts.Trees is seeded from plants, so the reset cannot discard the
         // plants passed in.
         ResetElementsSettings();
         TreeSelectionFilter selFilter = new
             TreeSelectionFilter(SelectionMode.Tree, null);

         // Every curve rebuild of this session is committed inside this group. That lets the whole
         // session be rolled back when the selection drops below two plants, or merged into one
         // undo step by Assimilate at the end.
         TransactionGroup transGr = new TransactionGroup(tx);

         // When editing, the list starts from the stored plants in their stored order, so new
         // picks are inserted relative to them.
         if (plants != null)
         {
            SelectedElmnts.Trees = plants.ToList();
         }

         (string Id, ConnectionLineType Line, string Arc) spl = (null, ConnectionLineType.Line, string.Empty);

         // spl keeps the edited curve's unique id and stays null for a new connection. An empty id
         // or an element that is not a CurveElement is treated like a new connection.
         if (splineId != null)
         {
            if (splineId != string.Empty)
            {
               if (tx.GetElement(splineId) is CurveElement splineLine)
               {
                  var splUnId = splineLine.UniqueId;
                  spl = (
                      splUnId,
                      ViewDataModel.ConnectionLineType,
                      ViewDataModel.FlipArcType);
               }
            }
         }

         // Becomes true when the user agrees to continue without an assembly after a conflict. It
         // is cleared again whenever the selection is rolled back or stops conflicting, and it is
         // the method's return value.
         var isAssemblyCanceled = false;
         // The loop has a single exit: a break in the catch block when the exception message
         // equals CommitExceptionCode1. Every other exception, including any thrown while
         // NeedToRecreateSpline is RecreateSpline, is swallowed and the user is prompted again.
         while (true)
         {
            // When a recreate request is pending, the else branch rebuilds the curve without
            // prompting and clears the flag. The next iteration then picks again.
            if (NeedToRecreateSpline == NeedToRecreateSpline.None)
            {
               if (spl.Item1 != null)
               {
                  // For an edited connection, CurSpl is pointed back at the original curve before
                  // every pick, with the current UI line and arc types, so each rebuild uses the
                  // latest choice.
                  CurSpl = (
                      spl.Item1,
                      ViewDataModel.ConnectionLineType,
                      ViewDataModel.FlipArcType);
               }

               try
               {
                  // The group is started lazily on the first pass. After a rollback it has already
                  // been restarted, so this check keeps it from being started twice.
                  if (!transGr.HasStarted())
                  {
                     transGr.Start(Messages.PickPlantTransacrionName);
                  }

                  // Blocks until the user clicks an element the filter accepts. Cancelling throws,
                  // which hands control to the catch block.
                  NextElmnt = tx.GetElement(uidoc.Selection.PickObject(
                      ObjectType.Element,
                      selFilter,
                      Localizer.Translate(Messages.PickOnePlanting)));

                  // A plant not yet in the list is added. Clicking a plant already in the list
                  // removes it, as handled in the else branch further down.
                  if (!SelectedElmnts.Trees.Contains(
                      NextElmnt.UniqueId))
                  {
                     // check whether the selected element is a single line scatter assembly or not
                     List<ElementId> removeElems = null;
                     bool lineScatClicked = false;
                     var clickedSingleLineScatElem = false;
                     List<string> lineScatElements = null;
                     // When this check reports a line-scatter group, a dialog asks whether to take
                     // the whole group. Its Tag is read as a bool after ShowDialog, and true means
                     // the group's elements (removeElems) are added instead of the single pick.
                     if (AssemblyBL.CheckIfItsFirstPickedElementInLineScAssembly(
                         tx,
                         NextElmnt.UniqueId,
                         SelectedElmnts.Trees,
                         out removeElems,
                         out clickedSingleLineScatElem))
                     {
                        // add a dialog question
                        var dlgView = new DoNotShowAgainForm();
                        dlgView.Title = Localizer.Translate(Messages.LineScatterGroupPlants);
                        dlgView.ShowDialog();
                        var isNotPressed = (bool)dlgView.Tag;

                        if (isNotPressed)
                        {
                           lineScatClicked = true;
                        }
                     }

                     // Picking a single line-scatter element turns off assembly creation and the
                     // assemblies panel for the rest of the session. Later picks therefore take
                     // the no-assembly branch.
                     if (clickedSingleLineScatElem)
                     {
                        ViewDataModel.IsCreateAssemblyIsNeeded = false;
                        ViewDataModel.IsCreateAssembliesPanelIsEnabled = false;
                     }

                     if (lineScatClicked)
                     {
                        // The group's elements are put in order and appended as one block at the
                        // end of the list. The block is removed by count if the user later
                        // declines.
                        var elements = AssemblyBL.GetTheRightOrderOfLineScatterElements(tx, removeElems);
                        lineScatElements = elements.ToList();
                        SelectedElmnts.Trees.AddRange(lineScatElements);
                     }
                     else
                     {
                        // With zero or one plant, the id is simply appended, for example [] to [A]
                        // and [A] to [A,B]. From two plants on, Main.AddNewTreeToTheRightPosition
                        // returns a new list with the id placed where it belongs.
                        if (SelectedElmnts.Trees.Count > 1)
                        {
                           SelectedElmnts.Trees = Main.AddNewTreeToTheRightPosition(
                               tx,
                               SelectedElmnts.Trees,
                               NextElmnt.UniqueId);
                        }
                        else
                        {
                           SelectedElmnts.Trees.Add(NextElmnt.UniqueId);
                        }
                     }

                     // When an assembly is wanted, a conflict with another assembly is resolved
                     // through the CannotAddTreeInEditMode dialog. Otherwise only the panel's
                     // availability follows the conflict state.
                     if (ViewDataModel.IsCreateAssemblyIsNeeded)
                     {
                        var isPartOfOtherAssemblies
                            = AssemblyBL.CheckIfElementsInOtherAssemblies(
                                tx,
                                SelectedElmnts.Trees,
                                assemblyInst);

                        if (isPartOfOtherAssemblies)
                        {
                           ElementId groupId = null;
                           // The dialog appears at most once per session. After the user accepts,
                           // IsCreateAssemblyIsNeeded is false, so later picks no longer reach
                           // this branch.
                           if (!isAssemblyCanceled)
                           {
                              // isFollow says whether to keep the pick without an assembly.
                              // groupId may come back non-null, naming a model or detail group to
                              // delete when the pick is undone.
                              var isFollow
                           = CannotAddTreeInEditMode.Post(
                              tx,
                              out groupId);
                              if (isFollow)
                              {
                                 isAssemblyCanceled = true;

                                 if (ViewDataModel.IsCreateAssemblyIsNeeded)
                                 {
                                    ViewDataModel.IsCreateAssemblyIsNeeded = false;
                                 }

                                 var checkIfSomeElemsInAssemb
                                     = AssemblyBL.CheckIfElementsInOtherAssemblies(
                                         tx,
                                         SelectedElmnts.Trees,
                                         assemblyInst);

                                 if (checkIfSomeElemsInAssemb)
                                 {
                                    ViewDataModel.IsCreateAssembliesPanelIsEnabled = false;
                                 }
                              }
                              else
                              {
                                 // Delete the last added elements and wait for PickObject again
                                 if (lineScatElements != null)
                                 {
                                    // Removes the block appended from the line-scatter group. For
                                    // example, with [A,B,C,D,E] where C, D and E were just added,
                                    // RemoveRange(2,3) leaves [A,B].
                                    SelectedElmnts.Trees.RemoveRange(SelectedElmnts.Trees.Count - lineScatElements.Count, lineScatElements.Count);
                                 }
                                 else
                                 {
                                    // A single pick is removed by value, because
                                    // AddNewTreeToTheRightPosition may have inserted it in the
                                    // middle of the list.
                                    SelectedElmnts.Trees.Remove(NextElmnt.UniqueId);
                                 }

                                 // Delete model or detail group
                                 if (groupId != null)
                                 {
                                    // Deletes the group in its own transaction. A failed delete is
                                    // rolled back and ignored, and picking continues either way.
                                    using var trans = new Transaction(tx);
                                    try
                                    {
                                       trans.Start(Messages.PickPlantTransacrionNmDelGroup);
                                       try
                                       {
                                          tx.Delete(groupId);
                                          trans.Commit();
                                       }
                                       catch (Exception ex)
                                       {
                                          trans.RollBack();
                                       }
                                    }
                                    finally
                                    {
                                       trans.Dispose();
                                    }
                                 }

                                 // Goes back to picking without rebuilding the curve, so the curve
                                 // stays as it was before the rejected pick.
                                 continue;
                              }
                           }
                        }
                     }
                     else
                     {
                        // When no assembly is being created, the assemblies panel is enabled only
                        // while no selected plant belongs to another assembly.
                        var checkIfSomeElemsInAssemb
                            = AssemblyBL.CheckIfElementsInOtherAssemblies(
                                tx,
                                SelectedElmnts.Trees,
                                assemblyInst);

                        if (checkIfSomeElemsInAssemb)
                        {
                           ViewDataModel.IsCreateAssembliesPanelIsEnabled = false;
                        }
                        else
                        {
                           ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
                        }
                     }
                  }
                  else
                  {
                     // Clicking a selected plant toggles it off.
                     SelectedElmnts.Trees.Remove(NextElmnt.UniqueId);

                     // Fewer than two plants cannot form a curve, so the whole group, including
                     // every rebuild so far, is rolled back and the selection restarts. For
                     // example, a new connection [A,B] with B clicked again rolls back and leaves
                     // an empty list, not [A].
                     if (SelectedElmnts.Trees.Count < 2)
                     {
                        transGr.RollBack();
                        isAssemblyCanceled = false;

                        if (plants != null)
                        {
                           SelectedElmnts.Trees = plants.ToList();
                           if (CreateInEditMode == CreateAssemblyInEditMode.None)
                           {
                              ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
                           }
                        }
                        else
                        {
                           SelectedElmnts.Trees = new List<string>();
                           ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
                        }

                        // Points CurSpl back at the original curve id, or null for a new
                        // connection, because the rollback undid every curve built in this
                        // session.
                        CurSpl = (
                            spl.Item1,
                            ViewDataModel.ConnectionLineType,
                            ViewDataModel.FlipArcType);

                        transGr.Start(Messages.PickPlantTransacrionName);
                     }
                     else
                     {
                        var checkIfSomeElemsInAssemb
                           = AssemblyBL.CheckIfElementsInOtherAssemblies(
                               tx,
                               SelectedElmnts.Trees,
                               assemblyInst);

                        if (checkIfSomeElemsInAssemb)
                        {
                           ViewDataModel.IsCreateAssembliesPanelIsEnabled = false;
                        }
                        else
                        {
                           isAssemblyCanceled = false;
                           ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
                        }
                     }
                  }

                  // Builds the curve, or rebuilds it when CurSpl.Id is set, at the highest Z among
                  // the plants' location points. For example, plants at Z 0, 1.5 and 3 give 3.
                  // Every selected element must have a LocationPoint for the cast to work.
                  if (SelectedElmnts.Trees.Count > 1)
                  {
                     using var trans2 = new Transaction(tx);
                     try
                     {
                        trans2.Start(Messages.CreateSplineTransactionName);
                        CurSpl = Main.BuildPlantingGroup(
                            tx,
                            SelectedElmnts.Trees,
                            CurSpl.Id,
                            SelectedElmnts.Trees.Select(x => doc.GetElement(x)).Select(loc => ((LocationPoint)loc.Location).Point).Select(point => point.Z).Max(),
                            true);

                        trans2.Commit();
                     }
                     finally
                     {
                        trans2.Dispose();
                     }
                  }
               }
               catch (Exception ex)
               {
                  // While a recreate request is pending, the exception is ignored and the next
                  // pass rebuilds the curve instead.
                  var isRecr = false;
                  if (NeedToRecreateSpline == NeedToRecreateSpline.RecreateSpline)
                  {
                     isRecr = true;
                  }

                  if (!isRecr)
                  {
                     // For a new connection only, PickTree becomes Wait and ResetPickTree becomes
                     // PickTree. The two checks run in this order, so a state already turned into
                     // Wait is not changed again. Edit sessions keep their state.
                     if (ex.Message == Messages.CommitExceptionCode1)
                     {
                        if (splineId == null)
                        {
                           if (CurrentState == RequestId.PickTree)
                           {
                              CurrentState = RequestId.Wait;
                           }

                           if (CurrentState == RequestId.ResetPickTree)
                           {
                              CurrentState = RequestId.PickTree;
                           }
                        }

                        break;
                     }
                  }
               }
            }
            else
            {
               // The flag is cleared first so that each request leads to exactly one rebuild.
               NeedToRecreateSpline = NeedToRecreateSpline.None;

               if (SelectedElmnts.Trees.Count > 1)
               {
                  using var trans3 = new Transaction(tx);
                  try
                  {
                     trans3.Start(Messages.CreateSplineTransactionName);
                     CurSpl = Main.BuildPlantingGroup(
                         tx,
                         SelectedElmnts.Trees,
                         CurSpl.Id,
                         SelectedElmnts.Trees.Select(x => doc.GetElement(x)).Select(loc => ((LocationPoint)loc.Location).Point).Select(point => point.Z).Max(),
                         true);

                     trans3.Commit();
                  }
                  finally
                  {
                     trans3.Dispose();
                  }
               }
            }
         }

         // Assimilate merges the committed rebuilds into a single undo entry. A group restarted
         // after a rollback is assimilated the same way.
         if (transGr.HasStarted())
         {
            transGr.Assimilate();
         }

         transGr.Dispose();

         return isAssemblyCanceled;
      }

      /// <summary>
      /// Main method for placing plants in PlaceTree revit.ui mode
      /// </summary>
      /// <param name="uidoc">initial uidoc param</param>
      /// <param name="doc">initial document param</param>
      /// <param name="curSpline">initial curSpline param</param>
      public static void PlaceTreeMode(
          UIDocument uidoc,
          Document doc,
          (string Id, ConnectionLineType Line, string Arc) curSpline,
          AssemblyInstance assemblyInstance)
      {
         // Locks the create-connection tab for the length of the placement prompt and sets the Esc
         // counter to one press.
         ViewDataModel.IsCreateConnectionTabIsEnabled = false;
         ApplicationSettings.EscCount = EscCount.OneEsc;

         // A family change re-enters this mode. In that case the selection and assembly are kept,
         // and the state returns to PlaceTree or AddTree. Otherwise the element settings are reset
         // and the passed assembly, if any, becomes AsmblIns.
         if (CurrentState != RequestId.ChangeFamilyPlaceTree & CurrentState != RequestId.ChangeFamilyAddTree)
         {
            ResetElementsSettings();

            if (assemblyInstance != null)
            {
               AsmblIns = assemblyInstance;
            }
         }
         else
         {
            if (CurrentState == RequestId.ChangeFamilyPlaceTree)
            {
               CurrentState = RequestId.PlaceTree;
            }
            else
            {
               CurrentState = RequestId.AddTree;
            }
         }

         // PlaceAndConnect is Working only while the placement prompt below is open.
         UpdateElements = UpdateElements.None;
         PlaceAndConnect = PlaceAndConnect.Working;

         string[] selected = null;
         (string Id, ConnectionLineType Line, string Arc) splineFromCurve = (null, ConnectionLineType.None, string.Empty);
         // A non-empty id means plants are being added to an existing connection. Its stored
         // plants become the starting selection, and its curve becomes CurSpl.
         if (curSpline.Item1 != string.Empty)
         {
            if (CreateInEditMode == CreateAssemblyInEditMode.None)
            {
               ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
            }
            else
            {
               ViewDataModel.IsCreateAssembliesPanelIsEnabled = false;
            }

            Schema storageSchema
              = doc.GetStorageIfExist(
                  false,
                  StorageMode.NewSpline);
            var lineFieldSpline = storageSchema.GetField(Messages.NewSplineFirstKey);
            storageSchema.GetField(Messages.NewSplineThirdKey);
            storageSchema.GetField(Messages.NewSplineFourthKey);
            if (doc.GetElement(curSpline.Item1) is CurveElement line)
            {
               ViewDataModel.LineStyleId = line.LineStyle.Id;

               if (line.GetEntity(storageSchema).Schema != null)
               {
                  var geViewIds = line.GetEntity(storageSchema);
                  // The stored dictionary maps plant unique id to position, and sorting by value
                  // restores the order. For example, {B:1, A:0, C:2} gives [A,B,C].
                  selected = geViewIds.Get<IDictionary<string, int>>(lineFieldSpline).OrderBy(p => p.Value).Select(p => p.Key).ToArray();
                  var elmntId = line.UniqueId;
                  splineFromCurve = (
                      elmntId,
                      ViewDataModel.ConnectionLineType,
                      ViewDataModel.FlipArcType);
               }
            }
         }

         if (selected != null)
         {
            SelectedElmnts.Trees = selected.ToList();
            if (splineFromCurve.Item1 != null)
            {
               CurSpl = splineFromCurve;
            }
         }

         // PromptForFamilyInstancePlacement keeps placing instances until the user cancels, which
         // throws. The loop body therefore runs once, through either break.
         while (true)
         {
            try
            {
               uidoc.PromptForFamilyInstancePlacement(
              (FamilySymbol)uidoc.Document.GetElement(ViewDataModel.TypeItem.SymbId));
               break;
            }
            catch (Exception e)
            {
               // Maps the state the same way as picking does: PlaceTree becomes Wait, and
               // ResetPlaceTree becomes PlaceTree so the mode restarts.
               if (CurrentState == RequestId.PlaceTree)
               {
                  CurrentState = RequestId.Wait;
               }

               if (CurrentState == RequestId.ResetPlaceTree)
               {
                  CurrentState = RequestId.PlaceTree;
               }

               break;
            }
         }

         PlaceAndConnect = PlaceAndConnect.None;

         // Storage and the assembly are updated only when a curve exists, for example after
         // placing at least two plants or adding to an existing connection.
         if (CurSpl.Id != null)
         {
            if (TransactionOperationType != TransactionOperationType.Rollback)
            {
               doc.SetStorage(CurSpl.Id, SelectedElmnts.Trees, true);
               doc.SetConnectionTypeToSpline(CurSpl, true);
               SelectedElmnts.SplineId = CurSpl;

               bool isCreatePushed = false;
               // isCreatePushed is true when the plant order did not change during the session. It
               // is passed on as skipAsmblDialog.
               if (selected != null)
               {
                  try
                  {
                     if (selected.SequenceEqual(SelectedElmnts.Trees))
                     {
                        isCreatePushed = true;
                     }
                  }
                  catch (Exception ex)
                  {
                  }
               }

               // RunAssemblyCreating returns null unless it created an assembly, so AsmblIns is
               // cleared whenever none was created.
               AsmblIns = RunAssemblyCreating(
                   doc,
                   SelectedElmnts,
                   AsmblIns,
                   false,
                   isCreatePushed);
            }
         }

         ViewDataModel.IsCreateConnectionTabIsEnabled = true;

         // Return UI of main window
         UpdateElements = UpdateElements.Working;
         // Hands control back with whatever state the placement loop left.
         ApplicationFacade.MyForm.MakeRequest(CurrentState);
      }

      /// <summary>
      /// The main method of LineScatter Group revit.ui mode
      /// </summary>
      public static void LineScatterGroupMode(UIDocument uidoc)
      {
         var doc = uidoc.Document;
         Schema assemblySchema
             = doc.GetStorageIfExist(
                 false,
                 StorageMode.LineScatterAsmbl);

         // Only assemblies in the active view can be picked in this mode.
         var assembleInView = AssemblyBL.GetAssemblies(doc, doc.ActiveView.Id);
         TreeSelectionFilter selFilter = new
             TreeSelectionFilter(SelectionMode.LineScatter, assembleInView);

         // The group is created on the first pick. Each later pick rolls back the previous pick's
         // curve and shape mark and starts a new group, so only the most recently clicked
         // assembly's result survives.
         TransactionGroup transGr = null;
         (string Id, ConnectionLineType Line, string Arc) spl = (null, ConnectionLineType.Line, string.Empty);
         List<string> plantingList = null;
         while (true)
         {
            try
            {
               AssemblyInstance assembl = null;
               var sel = uidoc.Selection.PickObject(
                     ObjectType.Element,
                     selFilter,
                     Localizer.Translate(Messages.PickLineScatterGroup))
                     .ElementId;

               assembl = doc.GetElement(sel) as AssemblyInstance;

               if (transGr == null)
               {
                  transGr = new TransactionGroup(doc);
               }

               if (!transGr.HasStarted())
               {
                  transGr.Start(Messages.NewLineScatterGroupTransName);
               }
               else
               {
                  transGr.RollBack();
                  transGr = new TransactionGroup(doc);
                  transGr.Start(Messages.NewLineScatterGroupTransName);
               }

               if (assembl != null)
               {
                  // The assembly's members, as unique ids, become the planting list. The curve is
                  // built at the highest member Z, in the same way as in PickTreeProcessor.
                  plantingList = assembl.GetMemberIds().Select(o => doc.GetElement(o).UniqueId).ToList();

                  var points = plantingList
                    .Select(uidoc.Document.GetElement)
                    .Select(loc => loc.Location)
                    .Cast<LocationPoint>()
                    .Select(point => point.Point);
                  var z = points.Select(location => location.Z).Max();

                  using var trans = new Transaction(doc);
                  try
                  {
                     trans.Start(Messages.NewLineScatterSplineTransName);
                     spl = Main.BuildPlantingGroup(
                         doc,
                         plantingList,
                         spl.Item1,
                         z,
                         true);

                     // Marks the picked assembly with ShapeName.ASSMBLY in the same transaction as
                     // the curve build, so a rollback removes both.
                     doc.StorageShapes(
                         assemblySchema,
                         assembl,
                         ShapeName.ASSMBLY,
                         true);
                     trans.Commit();
                  }
                  finally
                  {
                     trans.Dispose();
                  }
               }
            }
            catch (Exception e)
            {
               // Cancelling ends the mode. When a curve was built from a non-empty list, the plant
               // ids and line type are written to it before the group is assimilated.
               if (transGr != null)
               {
                  if (transGr.HasStarted())
                  {
                     if (plantingList != null)
                     {
                        if (plantingList.Any())
                        {
                           if (spl.Item1 != null)
                           {
                              if (spl.Item1 != string.Empty)
                              {
                                 doc.SetStorage(spl.Item1, plantingList, true);
                                 doc.SetConnectionTypeToSpline(spl, true);
                              }
                           }
                        }
                     }

                     transGr.Assimilate();
                  }
               }

               // The loop always stops at the first exception. When the state has changed or the
               // application is exiting, that state is requested; otherwise the mode falls back to
               // Wait.
               if (CurrentState != RequestId.LineScatterGroup || GlobalType == GlobalType.Exit)
               {
                  ApplicationFacade.MyForm.MakeRequest(CurrentState);
                  break;
               }
               else
               {
                  CurrentState = RequestId.Wait;
                  ApplicationFacade.MyForm.MakeRequest(RequestId.Wait);
                  break;
               }
            }
         }
      }

      /// <summary>
      /// Deletes all connections of the document after a confirmation dialog
      /// </summary>
      public static void DeleteConnections(UIDocument activeUIDocument)
      {
         var doc = activeUIDocument.Document;
         List<string> selected = null;
         // Filters out ids that no longer resolve to an element. Deletion still receives the full
         // id collection, and runs only when at least one id resolved.
         var allSplinesIds = ConnectionBL.GetAllSplines(doc, null);
         if (allSplinesIds.Count() > 0)
         {
            selected = allSplinesIds.Select(doc.GetElement).Where(x => x != null).Select(x => x.UniqueId).ToList();
         }

         if (selected != null)
         {
            if (selected.Count() > 0)
            {
               ConnectionBL.DeleteWithDialog(
                   doc,
                   allSplinesIds,
                   TaskDialogMessages.ManyConnections);
            }
         }

         // In DisassembleMode the state is kept as it is; any other state returns to Wait.
         if (CurrentState == RequestId.DisassembleMode)
         {
            ApplicationFacade.MyForm.MakeRequest(CurrentState);
         }
         else
         {
            CurrentState = RequestId.Wait;
            ApplicationFacade.MyForm.MakeRequest(CurrentState);
         }
      }

      /// <summary>
      /// The main method of FindExisting revit.ui mode
      /// </summary>
      public static void FindExisting(UIDocument uidoc)
      {
         var doc = uidoc.Document;
         // Groups the connection copies so they can be thrown away with a single rollback when the
         // user just cancels.
         TransactionGroup transGr = new TransactionGroup(doc);
         transGr.Start(Messages.FindExistingRevitFuncTranscations);
         // Cleared here, so only a value set outside this method while picking is under way ends
         // the loop with ShowSelected or ShowAll.
         FindExistingMode = FindExistingMode.None;
         var connectionsIds = ConnectionBL.GetAllSplinesFindExisting(
             doc,
             doc.ActiveView.Id);
         if (connectionsIds.Count > 0)
         {
            List<string> copiedConnections;
            using var copyTrans = new Transaction(doc);
            try
            {
               copyTrans.Start(Messages.CopyConnectionTransName);
               // Copies the connections found for the active view into that view and returns the
               // copies' unique ids. The filter below accepts only these copies.
               copiedConnections = doc.CreateSplinesForThisView(connectionsIds, true, doc.ActiveView);
               copyTrans.Commit();
            }
            finally
            {
               copyTrans.Dispose();
            }

            if (copiedConnections.Count > 0)
            {
               TreeSelectionFilter selFilter = new
                   TreeSelectionFilter(SelectionMode.Spline, copiedConnections);

               List<string> clickedElements = new List<string>();

               // get the list of elements
               while (true)
               {
                  try
                  {
                     var element = doc.GetElement(uidoc.Selection.PickObject(
                     ObjectType.Element,
                     selFilter,
                     Localizer.Translate(Messages.FindExistingConnections)))
                     .UniqueId;

                     // Each copy is recorded and turned blue only on its first click; clicking it
                     // again does nothing.
                     if (!clickedElements.Contains(element))
                     {
                        clickedElements.Add(element);

                        using (var trans = new Transaction(doc))
                        {
                           trans.Start(Messages.FindExistingRevitFuncTranscation);
                           ConnectionBL.ChangeLineColor(
                               doc,
                               element,
                               ChangeLineColor.Blue);
                           trans.Commit();
                        }
                     }
                  }
                  catch (Exception e)
                  {
                     // A plain cancel re-prompts. The loop ends only when FindExistingMode is no
                     // longer None, the state has left FindExisting, or the application is
                     // exiting.
                     if (FindExistingMode != FindExistingMode.None || CurrentState != RequestId.FindExisting || GlobalType == GlobalType.Exit)
                     {
                        ApplicationFacade.MyForm.MakeRequest(CurrentState);
                        break;
                     }
                  }
               }

               // None rolls back every copy. ShowSelected keeps only the clicked copies; for
               // example, copies [A,B,C] with [B] clicked deletes A and C. ShowAll keeps all
               // copies with default graphics.
               switch (FindExistingMode)
               {
                  case FindExistingMode.None:
                     transGr.RollBack();
                     transGr.Dispose();
                     ViewDataModel.IsDefaultPanelIsEnabled = Visibility.Visible;
                     break;

                  case FindExistingMode.ShowSelected:
                     {
                        using (var trans = new Transaction(doc))
                        {
                           trans.Start(Messages.FindExistingRevitFuncTranscationResetColors);
                           ConnectionBL.ResetDefaultGraphicOverride(doc, copiedConnections);
                           ConnectionBL.DeleteUnnecessarySplines(doc, copiedConnections.Except(clickedElements).Select(x => doc.GetElement(x).Id).ToList());
                           trans.Commit();
                        }

                        FindExistingMode = FindExistingMode.None;
                        transGr.Assimilate();
                        transGr.Dispose();
                        break;
                     }

                  case FindExistingMode.ShowAll:
                     {
                        using (var trans = new Transaction(doc))
                        {
                           trans.Start(Messages.FindExistingRevitFuncTranscationCGraphics);
                           ConnectionBL.ResetDefaultGraphicOverride(doc, copiedConnections);
                           trans.Commit();
                        }

                        transGr.Assimilate();
                        transGr.Dispose();
                        break;
                     }
               }
            }
            else
            {
               // No copies were made, so the group is rolled back and the mode returns to Wait.
               transGr.RollBack();
               transGr.Dispose();
               CurrentState = RequestId.Wait;
               ApplicationFacade.MyForm.MakeRequest(CurrentState);
               ViewDataModel.IsDefaultPanelIsEnabled = Visibility.Visible;
            }
         }
         else
         {
            transGr.RollBack();
            transGr.Dispose();
            CurrentState = RequestId.Wait;
            ApplicationFacade.MyForm.MakeRequest(CurrentState);
            ViewDataModel.IsDefaultPanelIsEnabled = Visibility.Visible;
         }
      }

      /// <summary>
      /// The main method of AddTree revit.ui mode
      /// </summary>
      public static void AddTreeMode(UIDocument activeUIDocument)
      {
         Document doc = activeUIDocument.Document;
         // Needs a connection chosen in WaitMode. The connection is highlighted, the second tab is
         // shown, and placement starts with the stored curve and assembly.
         if (CurSpl.Id != null)
         {
            MakeCurSplineBlue(doc);
            ViewDataModel.IsCreateConnectionTabIsEnabled = false;
            ViewDataModel.TabSelectedIndex = 1;
            PlaceTreeMode(
                 activeUIDocument,
                 doc,
                 CurSpl,
                 AsmblIns);
         }

         ViewDataModel.IsCreateConnectionTabIsEnabled = true;
         ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
         // Clears the highlight on both the current and the previous connection, then returns from
         // AddTree to Wait unless the state changed meanwhile.
         doc.ResetDefaultGraphics();

         if (CurrentState == RequestId.AddTree)
         {
            CurrentState = RequestId.Wait;
         }

         ApplicationFacade.MyForm.MakeRequest(CurrentState);
      }

      /// <summary>
      /// The main method of EditConnection revit.ui mode
      /// </summary>
      public static void EditConnectionMode(UIDocument activeUIDocument)
      {
         Document doc = activeUIDocument.Document;

         // Runs the edit only when WaitMode left a chosen connection. The place-and-connect tab
         // stays locked during the edit.
         if (CurSpl.Id != null)
         {
            MakeCurSplineBlue(doc);
            ViewDataModel.IsPlaceAndConnectTabIsEnabled = false;
            ViewDataModel.IsFlipArcsPanelIsEnabled = Visibility.Visible;
            Modes.EditConnectionMethod(
                 activeUIDocument,
                 doc,
                 CurSpl,
                 AsmblIns);
         }

         ViewDataModel.IsPlaceAndConnectTabIsEnabled = true;
         ViewDataModel.IsDefaultPanelIsEnabled = Visibility.Visible;
         ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
         // Afterwards the panels and graphics are restored, and EditConnection turns into Wait.
         doc.ResetDefaultGraphics();

         if (CurrentState == RequestId.EditConnection)
         {
            CurrentState = RequestId.Wait;
         }

         ApplicationFacade.MyForm.MakeRequest(CurrentState);
      }

      /// <summary>
      /// The main method of DeleteConnection revit.ui mode
      /// </summary>
      public static void DeleteConnectionMode(UIDocument activeUIDocument)
      {
         Document doc = activeUIDocument.Document;
         // CurSpline holds the connection picked in WaitMode. The element is looked up again to
         // pass its unique id to the confirmation dialog.
         if (!string.IsNullOrEmpty(CurSpline))
         {
            ConnectionBL.DeleteWithDialog(
                doc,
                new List<string>() { doc.GetElement(CurSpline).UniqueId },
                TaskDialogMessages.OneConnection);
         }

         ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
         doc.ResetDefaultGraphics();

         if (CurrentState == RequestId.DeleteConnection)
         {
            CurrentState = RequestId.Wait;
         }

         ApplicationFacade.MyForm.MakeRequest(CurrentState);
      }

      /// <summary>
      /// The main method of any WaitMode revit.ui mode
      /// </summary>
      public static void WaitMode(UIDocument uidoc)
      {
         var doc = uidoc.Document;
         // Both reset calls run before the loop, so every visit to Wait starts with no chosen
         // connection.
         TestTreeApp.Handlers.ApplicationSettings.ResetWaitModeSettings();
         TestTreeApp.Handlers.ApplicationSettings.ResetElementsSettings();
         string selected = string.Empty;
         string preSelected = string.Empty;
         List<string> allSplines = null;
         // The list of existing connections is read once on entry. Connections created while
         // waiting only appear after the mode is entered again.
         var allSplinesIds = ConnectionBL.GetAllSplines(doc, null);
         if (allSplinesIds.Any())
         {
            allSplines = allSplinesIds.Select(doc.GetElement).Where(x => x != null).Select(x => x.UniqueId).ToList();
         }

         AssemblyInstance asmblByClickedSpline = null;

         while (true)
         {
            try
            {
               var isSelectedAnElement = false;
               // With no connections there is nothing to pick, so a PickObject with
               // ObjectType.Nothing just blocks until it is cancelled.
               if (allSplines != null)
               {
                  if (allSplines.Any())
                  {
                     isSelectedAnElement = true;
                     TreeSelectionFilter selFilter = new
                                                          TreeSelectionFilter(SelectionMode.Spline, allSplinesIds);
                     selected = doc.GetElement(uidoc.Selection.PickObject(
                     ObjectType.Element,
                     selFilter,
                     Localizer.Translate(Messages.PickOneSpline))).UniqueId;

                     // Clicking a connection switches the UI to the edit panel and locks the
                     // assemblies and connections-mode panels until the click is cancelled.
                     ViewDataModel.TabSelectedIndex = 0;
                     ViewDataModel.IsEditConnectionPanelIsEnabled = Visibility.Visible;
                     ViewDataModel.IsCreateAssembliesPanelIsEnabled = false;
                     ViewDataModel.IsConnectionsModePanelEnabled = false;

                     var spline = doc.GetElement(selected);
                     // Copies the connection's stored line type and arc type into ViewDataModel,
                     // so a later edit starts from that connection's own settings.
                     var storageSchema
                       = doc.GetStorageIfExist(
                           false,
                           StorageMode.NewSpline);

                     var lineFieldLineType = storageSchema.GetField(Messages.NewSplineThirdKey);
                     var lineFieldArcType = storageSchema.GetField(Messages.NewSplineFourthKey);
                     if (storageSchema != null)
                     {
                        if (spline.GetEntity(storageSchema).Schema != null)
                        {
                           Entity line
                                  = spline.GetEntity(storageSchema);
                           var lineType = line.Get<string>(lineFieldLineType);
                           var ArcTpe = line.Get<string>(lineFieldArcType);
                           var lType = TestTreeApp.UsersWindowWPF.MVVM.ViewModel.GetConnectionLineTypeFromString(lineType);
                           ViewDataModel.ConnectionLineType = lType;
                           ViewDataModel.FlipArcType = ArcTpe;
                        }
                     }

                     // In one transaction, the previous highlight is cleared, the new connection
                     // is turned blue, and assembly creation is enabled when the connection
                     // belongs to one assembly. That assembly is kept in asmblByClickedSpline.
                     using (var trans = new Transaction(doc))
                     {
                        trans.Start(Messages.PickNewPlantTransacrionPlantIsPicked);
                        ConnectionBL.ResetDefaultGraphicOverride(
                            doc,
                            new List<string>() { preSelected });
                        ConnectionBL.ChangeLineColor(
                            doc,
                            selected,
                            ChangeLineColor.Blue);

                        // ChangedProgrammatically is set only around these ViewDataModel changes.
                        // The catch block resets it too, so it is never left set if the assembly
                        // check throws.
                        ApplicationSettings.ChangedProgrammatically = FamilyChangedProgrammatically.Programmatically;
                        if (AssemblyBL.CheckIfSplineInOneAssembly(doc, selected, out asmblByClickedSpline))
                        {
                           ViewDataModel.IsCreateAssemblyIsNeeded = true;
                           CreateInEditMode = CreateAssemblyInEditMode.Create;
                        }
                        else
                        {
                           ViewDataModel.IsCreateAssemblyIsNeeded = false;
                        }

                        ApplicationSettings.ChangedProgrammatically = FamilyChangedProgrammatically.None;

                        trans.Commit();
                     }

                     preSelected = selected;
                  }
               }

               if (!isSelectedAnElement)
               {
                  ViewDataModel.IsDefaultPanelIsEnabled = Visibility.Visible;
                  uidoc.Selection.PickObject(ObjectType.Nothing, string.Empty);
               }
            }
            catch (Exception e)
            {
               // When the state has changed or the application is exiting, the loop ends. A cancel
               // while still in Wait clears both highlights and the remembered picks and prompts
               // again.
               ApplicationSettings.ChangedProgrammatically = FamilyChangedProgrammatically.None;
               if (CurrentState != RequestId.Wait || GlobalType == GlobalType.Exit)
               {
                  ApplicationFacade.MyForm.MakeRequest(CurrentState);
                  break;
               }
               else
               {
                  ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
                  ViewDataModel.IsConnectionsModePanelEnabled = true;

                  using (var trans = new Transaction(doc))
                  {
                     trans.Start(Messages.PickNewPlantTransacrionIsCanceled);
                     ConnectionBL.ResetDefaultGraphicOverride(
                         doc,
                         new List<string>() { preSelected, selected });
                     trans.Commit();
                  }

                  preSelected = null;
                  selected = null;
                  ViewDataModel.IsDefaultPanelIsEnabled = Visibility.Visible;
               }
            }
         }

         // The follow-up modes get the clicked connection through CurSpline, PrevSpline, CurSpl
         // (Line type, empty arc) and AsmblIns. Any other next state just clears the highlights.
         if (CurrentState == RequestId.AddTree || CurrentState == RequestId.EditConnection || CurrentState == RequestId.DeleteConnection)
         {
            CurSpline = selected;
            PrevSpline = preSelected;
            CurSpl = (
               selected,
               ConnectionLineType.Line,
               string.Empty);

            AsmblIns = asmblByClickedSpline;
         }
         else
         {
            ViewDataModel.IsCreateAssembliesPanelIsEnabled = true;
            using (var trans = new Transaction(doc))
            {
               trans.Start(Messages.PickNewPlantTransacrionIsCanceled);
               ConnectionBL.ResetDefaultGraphicOverride(
                    doc,
                    new List<string>() { preSelected, selected });
               trans.Commit();
            }
         }

         ViewDataModel.IsConnectionsModePanelEnabled = true;
      }

      /// <summary>
      /// Edits the plant list of an existing connection. It loads the stored order, runs the shared
      /// picking loop on it, then rewrites storage, assembly and line-scatter marks based on what
      /// changed.
      /// </summary>
      private static void EditConnectionMethod(
        UIDocument uidoc,
        Document doc,
        (string Id, ConnectionLineType Line, string Arc) curSpline,
        AssemblyInstance assemblyInstance)
      {
         UpdateElements = UpdateElements.None;
         var selected = (curSpline.Id,
                  curSpline.Line,
                  curSpline.Arc);

         Schema storageSchema
              = doc.GetStorageIfExist(
                  false,
                  StorageMode.NewSpline);

         var lineFieldSpline = storageSchema.GetField(Messages.NewSplineFirstKey);
         string[] selectedArray = null;

         if (doc.GetElement(selected.Id) is CurveElement line)
         {
            ViewDataModel.LineStyleId = line.LineStyle.Id;

            if (line.GetEntity(storageSchema).Schema != null)
            {
               var geViewIds = line.GetEntity(storageSchema);
               selectedArray = geViewIds.Get<IDictionary<string, int>>(lineFieldSpline).OrderBy(p => p.Value).Select(p => p.Key).ToArray();
               Schema assemblySchema;
               assemblySchema = doc.GetStorageIfExist(
                   false,
                   StorageMode.LineScatterAsmbl);

               // Reads the line-scatter elements tied to the original plant list before picking,
               // so they can be compared with the list after the edit.
               var lineScElListToCheck
                   = AssemblyBL.CheckIfItsFirstPickedElementInLineScAssemblyTransforming(
                       doc,
                       selectedArray.ToList());

               // Passing the stored plants, the curve's unique id and its assembly makes
               // PickTreeProcessor run as an edit session.
               var isAssemblyCanceled = PickTreeProcessor(uidoc, doc, selectedArray, line.UniqueId, assemblyInstance);

               if (SelectedElmnts.Trees.Count > 1)
               {
                  if (TransactionOperationType != TransactionOperationType.Rollback)
                  {
                     doc.SetStorage(CurSpl.Id, SelectedElmnts.Trees, false);
                     doc.SetConnectionTypeToSpline(CurSpl, true);

                     using (var trans = new Transaction(doc))
                     {
                        trans.Start(Messages.NewPlantTransactionAddingChangingTransacrionRootToPlantsTag);
                        Schema plantSchema
                              = doc.GetStorageIfExist(
                                  false,
                                  StorageMode.NewPlant);
                        var plantSchemaRoot = plantSchema.GetField(Messages.NewPlantFourthKey);
                        // Plants in the original list but no longer in the connection have their
                        // plant storage updated with the curve id. For example, [A,B,C] edited to
                        // [A,C,D] updates only B.
                        List<Element> updateRootPlants = selectedArray.Except(SelectedElmnts.Trees).Select(doc.GetElement).ToList();
                        if (plantSchema != null)
                        {
                           if (updateRootPlants.Any())
                           {
                              StorageUtils.UpdatePlantStorage(plantSchema, plantSchemaRoot, updateRootPlants, CurSpl.Id);
                           }
                        }

                        trans.Commit();
                     }

                     SelectedElmnts.SplineId = CurSpl;
                     var isCreatePushed = false;
                     if (selectedArray != null)
                     {
                        try
                        {
                           if (selectedArray.SequenceEqual(SelectedElmnts.Trees))
                           {
                              isCreatePushed = true;
                           }
                        }
                        catch (Exception ex)
                        {
                        }
                     }

                     // Passes the existing assembly. If the user gave up on the assembly during
                     // picking, that assembly is disassembled instead of recreated.
                     RunAssemblyCreating(
                         doc,
                         SelectedElmnts,
                         assemblyInstance,
                         isAssemblyCanceled,
                         isCreatePushed);

                     // LineScatter assembly
                     if (assemblySchema != null)
                     {
                        // Each line-scatter element tied to the edited list gets the assembly
                        // shape mark, in its own transaction.
                        var ids = AssemblyBL.CheckIfItsFirstPickedElementInLineScAssembly(
                            doc,
                            SelectedElmnts.Trees);
                        if (ids != null)
                        {
                           if (ids.Any())
                           {
                              foreach (var id in ids)
                              {
                                 var shapeElmnt = doc.GetElement(id);
                                 using (var trans = new Transaction(doc))
                                 {
                                    trans.Start(Messages.View3DNameTransactionKey);
                                    doc.StorageShapes(
                                        assemblySchema,
                                        shapeElmnt,
                                        ShapeName.ASSMBLY,
                                        true);
                                    trans.Commit();
                                 }
                              }
                           }
                        }
                     }
                  }
               }

               // Original line-scatter elements that are no longer tied to the edited list have
               // their shape name cleared. For example, [G1,G2] before and [G1] after clears G2. A
               // null or empty result after the edit clears all of them.
               if (lineScElListToCheck != null)
               {
                  if (lineScElListToCheck.Any())
                  {
                     if (assemblySchema != null)
                     {
                        var elements = new List<ElementId>();
                        elements.AddRange(lineScElListToCheck);
                        var ids = AssemblyBL.CheckIfItsFirstPickedElementInLineScAssemblyTransforming(
                         doc,
                         SelectedElmnts.Trees);
                        if (ids != null)
                        {
                           if (ids.Any())
                           {
                              elements = new List<ElementId>();
                              elements.AddRange(lineScElListToCheck.Except(ids));
                           }
                        }

                        foreach (var id in elements)
                        {
                           var shapeElmnt = doc.GetElement(id);
                           using (var trans = new Transaction(doc))
                           {
                              trans.Start(Messages.LineScatterShapesResetTransactionName);
                              doc.StorageShapes(
                                 assemblySchema,
                                 shapeElmnt,
                                 string.Empty,
                                 true);
                              trans.Commit();
                           }
                        }
                     }
                  }
               }
            }
         }

         // UpdateElements is back to Working on every path out of the method.
         UpdateElements = UpdateElements.Working;
      }

      public static void PlaceTagMode(UIDocument uidoc)
      {
         Document? doc = uidoc.Document;
         // Only assemblies can be picked when placing tags.
         TreeSelectionFilter selFilter = new
                 TreeSelectionFilter(SelectionMode.Assembly, null);

         while (true)
         {
            try
            {
               AssemblyInstance clickedElement = null;
               Reference selectedFirstHeadTag = uidoc.Selection.PickObject(
                     ObjectType.Element,
                     selFilter,
                     Localizer.Translate(Messages.PickTag));

               // Waits 200 milliseconds after the pick before the clicked point is read.
               System.Threading.Thread.Sleep(200);

               var globPoint = selectedFirstHeadTag.GlobalPoint;
               if (selectedFirstHeadTag != null)
               {
                  clickedElement = uidoc.Document.GetElement(selectedFirstHeadTag) as AssemblyInstance;

                  // Anchors the tag at the point of the assembly nearest to the click. When there
                  // is none, the click point itself is used.
                  var point = AssemblyBL.GetNearestPointFromAssembly(doc, clickedElement, globPoint);

                  if (point == null)
                  {
                     point = globPoint;
                  }

                  ElementId? tagId = null;
                  tagId = PlaceTagBL.CreateIndependentTag(doc, selectedFirstHeadTag, point, globPoint);

                  if (tagId != null)
                  {
                     MouseHookManager mouseHookManager = null;
                     TagPlacingFilter placeTagFilter = null;
                     bool isMouseLeftButtonUp = false;
                     // A mouse hook is registered while the user places the elbow. Whether the
                     // left button was released is read before the hook is unregistered.
                     try
                     {
                        mouseHookManager = new MouseHookManager();
                        mouseHookManager.Register(uidoc.Application);

                        placeTagFilter = new TagPlacingFilter(uidoc, tagId);
                        PlaceTagBL.GetElbowPoint(uidoc, placeTagFilter);

                        isMouseLeftButtonUp = mouseHookManager.IsMouseLeftButtonUp;

                        mouseHookManager.Unregister();
                     }
                     catch (Exception)
                     {
                        mouseHookManager.Unregister();
                     }

                     // The tag head is positioned only after the elbow was set with a released
                     // left button. This phase registers a new hook, which is unregistered on
                     // success and on failure.
                     if (isMouseLeftButtonUp)
                     {
                        try
                        {
                           PlaceTagBL.UpdateElbowTag(doc, tagId, selectedFirstHeadTag);

                           mouseHookManager = new MouseHookManager();
                           mouseHookManager.Register(uidoc.Application);
                           placeTagFilter = new TagPlacingFilter(uidoc, tagId);

                           PlaceTagBL.SetTagHeadPosition(uidoc, placeTagFilter);
                           mouseHookManager.Unregister();
                        }
                        catch (Exception)
                        {
                           mouseHookManager.Unregister();
                        }
                     }
                  }

                  // After each tag, picking continues while the state is still PlaceTag. A cancel
                  // in PlaceTag falls back to Wait.
                  if (CurrentState != RequestId.PlaceTag || GlobalType == GlobalType.Exit)
                  {
                     ApplicationFacade.MyForm.MakeRequest(CurrentState);
                     break;
                  }
               }
            }
            catch (Exception e)
            {
               if (CurrentState != RequestId.PlaceTag || GlobalType == GlobalType.Exit)
               {
                  ApplicationFacade.MyForm.MakeRequest(CurrentState);
               }
               else
               {
                  CurrentState = RequestId.Wait;
                  ApplicationFacade.MyForm.MakeRequest(RequestId.Wait);
               }

               break;
            }
         }
      }

      /// <summary>
      /// Creation and disassembly cannot both happen in one call. It creates an assembly only when
      /// one is wanted, toDissasemble is false and the group has trees, and it disassembles only
      /// when toDissasemble is true and an assembly exists. It returns null unless an assembly was
      /// created.
      /// </summary>
      public static AssemblyInstance? RunAssemblyCreating(
              Document doc,
              TreeGroup treeGroup,
              AssemblyInstance? existingAssembly,
              bool toDissasemble,
              bool skipAsmblDialog)
      {
         AssemblyInstance? asmbl = null;

         if (ApplicationSettings.ViewDataModel.IsCreateAssemblyIsNeeded & !toDissasemble)
         {
            if (treeGroup != null)
            {
               if (treeGroup.Trees.Count > 0)
               {
                  asmbl = AssemblyBL.CreateAssembly(doc, treeGroup, existingAssembly, skipAsmblDialog);
               }
            }
         }

         if (toDissasemble && existingAssembly != null)
         {
            AssemblyBL.RunDisassemble(doc, existingAssembly);
         }

         return asmbl;
      }

      public static void DisassembleMode(Document doc)
      {
         // Does nothing when no assembly was recorded, for example from WaitMode.
         if (ApplicationSettings.AsmblIns != null)
         {
            AssemblyBL.RunDisassemble(doc, ApplicationSettings.AsmblIns);
         }
      }

      /// <summary>
      /// Extension method that clears the color override on both the current and the previous
      /// connection in one transaction.
      /// </summary>
      public static void ResetDefaultGraphics(this Document doc)
      {
         using (var trans = new Transaction(doc))
         {
            trans.Start(Localizer.Translate(Messages.ExceptionInCreationOfTheCurve4));
            ConnectionBL.ResetDefaultGraphicOverride(
                doc,
                new List<string>() { CurSpline, PrevSpline });
            trans.Commit();
         }
      }

      /// <summary>
      /// Turns the connection chosen in WaitMode blue, so it stands out while it is being edited or
      /// extended.
      /// </summary>
      public static void MakeCurSplineBlue(Document doc)
      {
         using (var trans = new Transaction(doc))
         {
            trans.Start(Localizer.Translate(Messages.ExceptionInCreationOfTheCurve4));
            ConnectionBL.ChangeLineColor(
                doc,
                CurSpline,
                ChangeLineColor.Blue);
            trans.Commit();
         }
      }
   }
}
