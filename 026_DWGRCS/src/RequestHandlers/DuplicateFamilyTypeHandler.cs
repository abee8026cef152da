/*
 * Runs as a Revit external event that, for each block in MainViewModel.lstRes, finds a family type
 * named like the block and prepares its family. Each matching family is opened for editing and
 * searched for a type named "<type>_<block>". If that type exists, its id is stored on the block;
 * otherwise the family is regenerated, saved to a temp .rfa file whose path is stored on the
 * block, reloaded into the project and searched again. The project document is handed to
 * ViewModelManager before the loop and again after it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DWGR;
using DWGRCS.MVVM.VM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace DWGRCS.RequestHandlers
{
    public class DuplicateFamilyTypeHandler : IExternalEventHandler
    {


        /// <summary>
        /// Set from the active UI document at the start of each Execute.
        /// </summary>
        private Document _doc = default!;
        private UIDocument _uidoc = default!;
        /// <summary>
        /// Views currently open in the UI, excluding templates, collected by CollectViews at the
        /// start of Execute.
        /// </summary>
        List<View> _viewList = default!;

        public DuplicateFamilyTypeHandler()
        {
            
        }

        public void Execute(UIApplication uiapp)
        {
            _uidoc = uiapp.ActiveUIDocument;
            _doc = _uidoc.Document;
            _viewList = CollectViews();
            ViewModelManager.SetDocument(_doc);
            try
            {
                    // Blocks are processed in list order; an exception from any of them ends the
                    // loop and is caught by the outer handler with nothing reported.
                    foreach (var item in MainViewModel.lstRes)
                    {
                        var nameToFind = item.Name;

                        var collector = new FilteredElementCollector(_doc);
                        collector.OfClass(typeof(FamilySymbol));

                        // Only the first FamilySymbol whose name equals the block name is used;
                        // blocks with no such type skip the family work.
                        var types = collector.Where(e => e.Name == nameToFind).ToList();

                        var type = (FamilySymbol)types.FirstOrDefault();
                        if (type != default)
                        {
                            var family = type.Family;
                            // EditFamily opens a separate family document; changes are made there
                            // and later loaded back into the project.
                            var famDoc = _doc.EditFamily(family);
                            var familyManager = famDoc.FamilyManager;
                            FamilySymbol familySymbol = null;
                            if (family != null)
                            {
                                var familySymbolIds = family.GetFamilySymbolIds();
                                foreach (var symbolId in familySymbolIds)
                                {
                                    var fs = family.Document.GetElement(symbolId) as FamilySymbol;
                                    // Because type.Name equals item.Name here, the wanted name is
                                    // the block name twice, so block "Pump" looks for "Pump_Pump".
                                    if (fs != null && fs.Name == type.Name + "_" + item.Name)
                                    {
                                        familySymbol = fs; break;
                                    }
                                }
                            }
                            // If the type is found, only its id is recorded; if not, the family
                            // goes through regenerate, save and reload.
                            if (familySymbol == null || familySymbol.Name != type.Name + "_" + item.Name)
                            {
                                var transaction = new Transaction(famDoc);
                                var failureHandlingOptions = transaction.GetFailureHandlingOptions();
                                // Failures raised in the family transaction are not forced into
                                // modal handling.
                                failureHandlingOptions.SetForcedModalHandling(false);

                                try
                                {
                                    
                                    transaction.SetFailureHandlingOptions(failureHandlingOptions);

                                    transaction.Start("DWGRCS: change family");
                                    famDoc.Regenerate();
                                    famDoc.Regenerate();

                                    transaction.Commit();

                                    var outPath = Path.GetTempFileName();
                                    // The path actually used is the temp folder plus the family
                                    // name with .rfa, so repeated runs for the same family write
                                    // to one file, which OverwriteExistingFile permits.
                                    outPath = Path.Combine(Path.GetTempPath(), type.FamilyName + ".rfa");
                                    var saveOpt = new SaveAsOptions();
                                    saveOpt.OverwriteExistingFile = true;
                                    famDoc.SaveAs(outPath, saveOpt);
                                    // The saved path is stored on the block before the family is
                                    // reloaded.
                                    item.PathToFamSymFile = outPath;

                                    var _options = new FamilyLoadOptions();
                                    transaction.Start("DWGRCS: change family");
                                    // LoadFamily loads the edited family into the project and
                                    // returns the project's Family, which replaces family so the
                                    // type search below looks at the reloaded family.
                                    family = famDoc.LoadFamily(_doc, _options);
                                    // Close(true) closes the family document and saves its
                                    // changes.
                                    famDoc.Close(true);
                                    transaction.Commit();

                                    if (family != null)
                                    {
                                        // Searches the reloaded family for the "<type>_<block>"
                                        // type and stores its id on the block when found;
                                        // otherwise FamilyId keeps its previous value.
                                        var familySymbolIds = family.GetFamilySymbolIds();
                                        foreach (var symbolId in familySymbolIds)
                                        {
                                            var fs = family.Document.GetElement(symbolId) as FamilySymbol;
                                            if (fs != null && fs.Name == type.Name + "_" + item.Name)
                                            {
                                                item.FamilyId = fs.Id; break;
                                            }
                                        }
                                    }
                                }
                                catch(Exception ex)
                                {
                                    // A failure during regenerate, save or reload rolls back the
                                    // family transaction; processing of this block then continues
                                    // with the lookup below.
                                    transaction.RollBack();
                                }
                            }
                            else
                            {
                                item.FamilyId = familySymbol.Id;
                            }


                        }

                        // Looks the type up by block name again, since the family may have been
                        // reloaded above.
                        var collector_ = new FilteredElementCollector(_doc);
                        collector_.OfClass(typeof(FamilySymbol));

                        var types_ = collector_.Where(e => e.Name == nameToFind).ToList();

                        var type_ = (FamilySymbol)types_.FirstOrDefault();

                        if (type_?.IsActive == true)
                        {
                            type_.Activate();
                        }

                    }


                // Passes the document to ViewModelManager again; this is reached only if no
                // exception escaped the loop.
                ViewModelManager.SetDocument(_doc);
            }
            catch (Exception ex)
            {
            }
        }

        private void MainSelection()  // unused
        {
            var reference = this._uidoc.Selection.PickObject(ObjectType.PointOnElement, new Common.Filters.clSelectImportInstanceFilter(_doc));
            if (MainViewModel._areMainControlsEnabled == true)
            {
                return;
            }

            var matching = MainViewModel.lstBlocks.Where(item => reference.ConvertToStableRepresentation(_doc).Contains(item.UniqID)).ToList();

            if (matching.Count > 0)
            {
                var name = matching.FirstOrDefault().Name;
                matching = MainViewModel.lstBlocks.Where(item => item.Name == name).ToList();
            }

            // If we found one or more rows, then delete the from the Source list
            int i = 0;
            while (i <= matching.Count - 1)
            {
                var innerMaching = MainViewModel.lstRes.Where(item => item.UniqID == matching[i].UniqID).ToList();
                if (innerMaching.Count > 0)
                {
                    for (int j = 0; j <= innerMaching.Count - 1; j++)
                    {
                        var trans = new SubTransaction(_doc);
                        trans.Start();
                        _ = _doc.Delete(innerMaching[j].DirectShapeId);
                        trans.Commit();

                        MainViewModel.lstRes = MainViewModel.lstRes.Except(innerMaching).ToList();
                        matching = matching.Except(innerMaching).ToList();
                    }
                    i = 0;
                }
                else
                {
                    i++;
                }
            }

            MainViewModel.lstRes.AddRange(matching);
            MainViewModel.lstShown.AddRange(matching);
            var view = _doc.ActiveView;
            for (int k = 0, loopTo = matching.Count - 1; k <= loopTo; k++)
            {
                var transaction = new SubTransaction(_doc);
                transaction.Start();

                matching[k].ShapeColor = new Color(0, 0, 255);
                matching[k].DrawBoundingBox(_doc, MainViewModel.RevitVersion, view);
                transaction.Commit();
            }
        }

        private void SetVisibleCategory() // unused
        {
            using (var transGr = new Transaction(_doc))
            {

                transGr.Start("");
                _viewList.ForEach(view =>
                {
                    var IsInTemporary = view.IsInTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
                    if (IsInTemporary)
                    {
                        return;
                    }

                    view.ViewTemplateId = ElementId.InvalidElementId;
                    var IsUnderlayHidden = view.GetCategoryHidden(
                        new ElementId(BuiltInCategory.OST_Underlays)
                        );

                    if ((IsUnderlayHidden == true))
                    {

                        view.SetCategoryHidden(
                            new ElementId(BuiltInCategory.OST_Underlays),
                            false
                            );
                        view.HideElements(new FilteredElementCollector(_doc, view.Id)
                            .OfCategory(BuiltInCategory.OST_Underlays)
                            .ToElementIds()
                            );
                    }
                });

                _ = transGr.Commit();
            }
        }

        /// <summary>
        /// Turns the ids of views open in the UI into View elements and drops view templates.
        /// </summary>
        private List<View> CollectViews()
        {
            var ids = _uidoc.GetOpenUIViews().Select(x => x.ViewId);
            var views = ids.Select(x => _doc.GetElement(x))
                .Where(x => x is View).Cast<View>().Where(x => x != null)
                .Where(x => !x.IsTemplate)
                .ToList();
            return views;
        }

        /// <summary>
        /// Name Revit shows for this external event.
        /// </summary>
        public string GetName()
        {
            return "DWGRCS: Модели Семейств";
        }
    }
}
