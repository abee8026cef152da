/*
 * Runs as a Revit external event that turns the CAD blocks in MainViewModel.lstRes into family
 * instances. It first checks block origins; when some are wrong and placement is not by block
 * center, it draws marker shapes for them, posts a message, and then either drops blocks whose
 * markers are gone or aborts. Inside one transaction group it switches to a new shared parameter
 * file, saves settings, creates one instance per block and can move each instance to a named type
 * with preset parameter values. The previous shared parameter file is then restored, and the group
 * is merged into one undo step unless it was rolled back.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DWGR;
using DWGRCS.Common.Filters;
using DWGRCS.MVVM.DataValidation;
using DWGRCS.MVVM.VM;
using DWGRCS.SharedParameterFileManagerNS;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Path = System.Windows.Shapes.Path;
using Autodesk.Revit.ApplicationServices;


namespace DWGRCS.RequestHandlers
{
    internal class DWGRCSElementHandler : IExternalEventHandler
    {
        /// <summary>
        /// Document and shared parameter file manager of the current run, set again at the start of
        /// each Execute.
        /// </summary>
        private Document doc = default!;
        private UIDocument uidoc = default!;
        private SharedParameterFileManager shfManager = default!;
        public DWGRCSElementHandler()
        {
        }
        public void Execute(UIApplication uiapp)
        {
            uidoc = uiapp.ActiveUIDocument;
            // The document comes from ViewModelManager, not from uiapp; only the UI document is
            // taken from the application.
            doc = ViewModelManager.GetDocument();
            shfManager = ViewModelManager.GetSharedFileManager();
            // Undoes whatever transactions MainViewModel still tracks before this run creates its
            // own.
            MainViewModel.RollbackTransactions();
            var lstWrongOrigins = MainViewModel.lstWrongOrigins;
            var dataChecker = new DWGRCS.MVVM.DataValidation.DataChecker(MainViewModel.lstRes);
            dataChecker.CheckOrigins();
            MainViewModel.lstWrongOrigins = dataChecker.WrongOrigins;
            // When ViewModelManager reports block-center placement, the marker and message step is
            // skipped entirely, even if wrong origins were found.
            bool haveWrongBlocks = dataChecker.WrongOrigins.Count > 0 && ViewModelManager.GetIsLocateByBlockCener() == false;
            if (haveWrongBlocks == true)
            {
                var failingIds = new List<ElementId>();
                // Draws a bounding-box DirectShape in the active view for each wrong block, in one
                // committed transaction, and gathers the shape ids for the message.
                using (var trans = new Transaction(doc, "DWGRCS: PostWrongOrigins"))
                {
                    trans.Start();
                    foreach (var item in dataChecker.WrongOrigins)
                    {
                        item.DrawBoundingBox(doc, MainViewModel.RevitVersion, doc.ActiveView);
                        var id = item.DirectShapeId;
                        failingIds.Add(id);
                    }

                    trans.Commit();
                }

                // Check returns true without showing anything for an empty list; otherwise it
                // returns the result of posting the message, and false aborts the whole run.
                var accept = Check(failingIds);
                var res = accept;

                if (res == true)
                {
                    var toDelete = new List<clBlocks>();
                    foreach (var i in dataChecker.WrongOrigins)
                    {
                        // A block counts as removed when its marker has no id, an invalid id, or
                        // no longer exists in the document, for example because it was deleted.
                        // Such blocks are dropped from lstRes. Blocks whose marker still exists
                        // stay, and are placed by their center later (see the lstWrongOrigins
                        // check in the creation loop).
                        var failingId = (i.DirectShapeId == default)
                            || (i.DirectShapeId == ElementId.InvalidElementId)
                            || doc.GetElement(i.DirectShapeId) == null;
                        if (failingId == true)
                        {
                            MainViewModel.lstRes.RemoveAll(r => r == i);
                            toDelete.Add(i);
                        }
                    }

                    // Removal from lstWrongOrigins happens after the loop, since that list was set
                    // from WrongOrigins, which the loop above enumerates.
                    foreach (var item in toDelete)
                    {
                        MainViewModel.lstWrongOrigins.Remove(item);
                    }

                }
                else
                {
                    // Declined or not committed: the view model's transactions are rolled back and
                    // nothing is created.
                    MainViewModel.RollbackTransactions();
                    return;
                }
            }

            #region Create Families

            // Rolled back once more before the group opens, also on the path where no wrong
            // origins were found.
            MainViewModel.RollbackTransactions();

            using (TransactionGroup transGroup = new TransactionGroup(doc))
            {
                transGroup.Start("DWGRCS: One block !");
                    try
                    {
                        // Switches to a fresh shared parameter file for this run; the finally
                        // block puts the previous one back through RestoreOld on every path.
                        shfManager.CreateNew();

                        // The same Transaction object is started and committed repeatedly: once
                        // for settings, once per block, and once for the type changes.
                        Transaction transaction0 = new Transaction(doc, "DWGRCS: filling project with settings data");

                        transaction0.Start();
                        ViewModelManager.SaveSettings();
                        transaction0.Commit();

                        for (int i = 0; i <= MainViewModel.lstRes.Count - 1; i++)
                        {
                            transaction0.Start();
                            var attributes = MainViewModel.lstRes[i].AcadAttributes;

                            // Each block gets its own settings object, so forcing center placement
                            // for one wrong-origin block does not change MainViewModel.St.
                            var setForBlock = new clSettings();

                            setForBlock.FamilyId = MainViewModel.St.FamilyId;
                            setForBlock.isLocateByBlockCener = MainViewModel.St.isLocateByBlockCener;
                            setForBlock.isRotate = MainViewModel.St.isRotate;
                            setForBlock.isNameAsInstance = MainViewModel.St.isNameAsInstance;
                            setForBlock.isZForOffset = MainViewModel.St.isZForOffset;
                            setForBlock.LevelId = MainViewModel.St.LevelId;
                            setForBlock.Attributes = MainViewModel.St.Attributes;

                            // Blocks that kept a wrong origin after the message are placed by
                            // their center instead of their insertion point.
                            if (MainViewModel.lstWrongOrigins.Contains(MainViewModel.lstRes[i]))
                            {
                                setForBlock.isLocateByBlockCener = true;
                            }
                            // RevitVersion is converted to int here, so it must hold a value
                            // convertible to an integer.
                            MainViewModel.lstRes[i].CreateInstance(doc, setForBlock, Convert.ToInt32(MainViewModel.RevitVersion), attributes);
                            transaction0.Commit();
                        }

                        transaction0.Start();
                        // When this flag is on, each block that got an instance is moved to the
                        // type named in its matching BlockRevitParameters entry; blocks with no
                        // instance id or no entry keep their original type.
                        bool toChangeParams = ViewModelManager.GetIsDuplicate();

                        if (toChangeParams == true)
                        {
                            var parameters = ViewModelManager.GetBlockRevitParmeters();
                            foreach (var block in MainViewModel.lstRes)
                            {
                                if (block.InstanceId != default)
                                {
                                    string nameToFind = block.Name;
                                    if (parameters == null)
                                    {
                                        continue;
                                    }
                                    var block_revitParameters = parameters
                                        .Where(p => p.BlockName == nameToFind)
                                        .FirstOrDefault();

                                    if (block_revitParameters == null)
                                    {
                                        continue;
                                    }

                                    string typeToFind = block_revitParameters.TypeName;

                                    var instance = (FamilyInstance)doc.GetElement(block.InstanceId);

                                    var collector = new FilteredElementCollector(doc);
                                    _ = collector.OfClass(typeof(FamilySymbol));

                                    // The source type is the first FamilySymbol in the document
                                    // whose name equals the block name; if there is none, the
                                    // block is skipped.
                                    var types = collector.Where(e => e.Name == nameToFind).ToList();

                                    var type = (FamilySymbol)types.FirstOrDefault();

                                    if (type != default)
                                    {

                                        var collectorTypesDuplicate = new FilteredElementCollector(doc);
                                        _ = collectorTypesDuplicate.OfClass(typeof(FamilySymbol));

                                        var typesDuplicate = collectorTypesDuplicate.Where(e => e.Name == typeToFind).ToList();

                                        var typeDuplicate = (FamilySymbol)typesDuplicate.FirstOrDefault();

                                        FamilySymbol newType = null;
                                        // A sub-transaction inside transaction0 wraps the type
                                        // switch and the parameter writes for this one block.
                                        var transaction1 = new SubTransaction(doc);
                                        transaction1.Start();
                                        {
                                            // Reuses an existing type with the target name, or
                                            // else duplicates the source type under that name. For
                                            // example, block "A" with TypeName "A-1" creates "A-1"
                                            // from "A" the first time, and later blocks with the
                                            // same entry reuse it.
                                            if (typeDuplicate == default)
                                            {
                                                newType = (FamilySymbol)type.Duplicate(typeToFind);
                                            }
                                            else
                                            {
                                                newType = typeDuplicate;
                                            }

                                            // The target type is activated if needed before it is
                                            // assigned to the instance.
                                            if (!newType.IsActive)
                                            {
                                                newType.Activate();
                                            }

                                            instance.Symbol = newType;
                                        }
                                        var setForBlock = parameters
                                        .Where(p => p.BlockName == nameToFind)
                                        .FirstOrDefault();

                                        if (setForBlock != null)
                                        {
                                            // Parameters of the new type are matched to
                                            // RevitParameters by Id, and ParamValues is read at
                                            // the same index, so the two lists must stay parallel.
                                            // Values are written to the type, so every instance of
                                            // that type sees them.
                                            foreach (var param in instance.Symbol.Parameters)
                                            {
                                                int index = setForBlock.RevitParameters.FindIndex(p => p.Id == ((Autodesk.Revit.DB.Parameter)param).Id);
                                                if (index != -1)
                                                {
                                                    var newValue = setForBlock.ParamValues[index];
                                                    // The stored string is converted according to the
                                                    // parameter's storage type, so "3" on an Integer
                                                    // parameter is set as 3; parameters with any other
                                                    // storage type are left unchanged.
                                                    if (((Autodesk.Revit.DB.Parameter)param).StorageType == StorageType.Integer)
                                                        ((Autodesk.Revit.DB.Parameter)param).Set(Convert.ToInt32(newValue));
                                                    else
                                                    if (((Autodesk.Revit.DB.Parameter)param).StorageType == StorageType.Double)
                                                        ((Autodesk.Revit.DB.Parameter)param).Set(Convert.ToDouble(newValue));
                                                    else
                                                    if (((Autodesk.Revit.DB.Parameter)param).StorageType == StorageType.String)
                                                        ((Autodesk.Revit.DB.Parameter)param).Set(newValue);
                                                }

                                            }
                                        }

                                        doc.Regenerate();
                                        transaction1.Commit();
                                    }
                                }
                            }
                        }

                        transaction0.Commit();
                        // A separate transaction regenerates the document once all instances and
                        // types are done.
                        var trans2 = new Transaction(doc, "DWGRCS: One block !");
                        trans2.Start();
                        doc.Regenerate();
                        trans2.Commit();

                    }
                    catch (Exception ex2)
                    {
                        // Any exception during creation undoes the whole group, including the
                        // settings and the instances already committed.
                        transGroup.RollBack();
                    }
                    finally
                    {
                        shfManager.RestoreOld();
                    }

                // Runs whether the group was rolled back or not, before the group, if still open,
                // is merged into one undo step.
                EraseDataHandler.EraseData(doc);
                if (transGroup.GetStatus() == TransactionStatus.Started)
                {
                    _ = transGroup.Assimilate();
                }
            }

            #endregion

            // Closes the main window if one is open, also after a rollback.
            MainViewModel.MainWinow?.Close();
        }
        /// <summary>
        /// Name Revit shows for this external event.
        /// </summary>
        public string GetName()
        {
            return "DWGRCS: Элементы Revit";
        }

        /// <summary>
        /// Wraps the message in its own transaction group so that posting it forms one named undo
        /// step.
        /// </summary>
        private bool Check(List<ElementId> failingIds)
        {
            if (!failingIds.Any())
            {
                return true;
            }

            using (var transGr = new TransactionGroup(doc))
            {
                transGr.Start("DWGRCS: Identification number error");

                bool answer = PostMessage(failingIds);
                _ = transGr.Commit();

                return answer;
            }
        }

        /// <summary>
        /// Posts the configured wrong-origins message for the marker ids inside a transaction, and
        /// returns true only when the commit status is Committed; any other status makes the caller
        /// abort.
        /// </summary>
        private bool PostMessage(IList<ElementId> failingsIds)
        {
            using (var trans = new Transaction(doc))
            {
                trans.Start("DWGRCS: Identification number error");

                var msg = ViewModelManager.GetWrongOriginsMessage();
                msg.Post(doc, failingsIds);

                var status = trans.Commit();

                bool result = status.Equals(TransactionStatus.Committed);
                return result;
            }
        }

    }
}
