/*
 * Lets the user pick blocks inside one selected DWG import, marks each picked block with a colored
 * box shape, and then opens a block dialog. Execute first requires exactly one ImportInstance in
 * the current selection. It then repeats PickObject, turning each picked block's box on or off by
 * UniqID, until a pick throws, at which point the whole transaction group is rolled back. A second
 * transaction wraps the frmBlocks dialog loop and is committed or rolled back depending on the
 * dialog result. IsCommandAvailable hides the command in section and elevation views, and
 * IsFileInUse tests whether a file can be opened exclusively.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Microsoft.VisualBasic.CompilerServices;
using ObjectType = Autodesk.Revit.UI.Selection.ObjectType;

#endregion

namespace DWGR
{
    [Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public partial class DwgCommand : IExternalCommand, IExternalCommandAvailability
    {
        public static bool IsDWGExists = false;
        public static bool IsDWGFormat = false;
        public static bool IsManageLinksRun = false;
        public DwgCommand()
        {
        }

        /// <summary>
        /// Revit calls this to enable the command; it returns false when there is no active
        /// document or no active graphical view.
        /// </summary>
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            bool IsCommandAvailableRet = default;
            UIDocument uidoc;
            Autodesk.Revit.DB.View activeView;
            uidoc = applicationData.ActiveUIDocument;
            if (uidoc is null)
            {
                IsCommandAvailableRet = false;
            }
            else
            {
                activeView = uidoc.ActiveGraphicalView;
                if (activeView is null)
                {
                    IsCommandAvailableRet = false;
                }
                else
                {
                    // The triple negation equals a single one, so the command is available in
                    // every graphical view except sections and elevations; a floor plan, for
                    // example, gives true.
                    IsCommandAvailableRet = !!!(activeView.ViewType == Autodesk.Revit.DB.ViewType.Section | activeView.ViewType == Autodesk.Revit.DB.ViewType.Elevation);
                }
            }

            return IsCommandAvailableRet;
        }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication app = commandData.Application;
            UIDocument uidoc = app.ActiveUIDocument;
            var doc = uidoc.Document;
            var SelectedElementIDs = uidoc.Selection.GetElementIds();
            List<ElementId> SelIds = SelectedElementIDs.ToList();
            // Keeps only selected elements whose runtime type is exactly ImportInstance, so
            // DirectShapes or other elements in the selection are ignored.
            var LinksIn = SelIds.Where(x => doc.GetElement(x).GetType() == typeof(ImportInstance)).Select(x => doc.GetElement(x)).ToList().Cast<ImportInstance>().ToList();
            // Zero imports and several imports both end here with a message, and the command still
            // reports success.
            if (LinksIn.Count != 1)
            {
                MessageBox.Show(LocalizedStrings.GetLocalizedString5(), LocalizedStrings.GetLocalizedString1());
                return Result.Succeeded;
            }

            ElementId LinkId = LinksIn[0].Id;
            List<clBlocks> AllBlocks = GetBlocks(doc, app, LinkId);
            List<clBlocks> ColoredBlocks = new List<clBlocks>();
            // The group gathers every per-block transaction below so that the picking session can
            // be undone as one unit.
            TransactionGroup tg = new TransactionGroup(doc, LocalizedStrings.GetLocalizedString7());
            tg.Start();
            // This loop ends only through the catch block; cancelling a pick throws, which rolls
            // back the group and discards every box drawn in the session.
            while (true)
            {
                try        // pick DWG and colorize selected objects
                {
                    Reference r = uidoc.Selection.PickObject(ObjectType.PointOnElement, new clSelectDWGFilter(doc));
                    // Picks on anything other than an import or a drawn shape are skipped, and
                    // picking resumes.
                    if (doc.GetElement(r).GetType() != typeof(ImportInstance) & doc.GetElement(r).GetType() != typeof(DirectShape))
                        continue;
                    // A block counts as picked when its UniqID is a substring of the picked
                    // reference's stable representation, so one pick can match several blocks.
                    var SelectedBlocks = AllBlocks.Where(x => r.ConvertToStableRepresentation(doc).Contains(x.UniqID)).ToList();
                    int index = 0;
                    // Blocks that are already colored are turned off: their shapes are deleted and
                    // they leave both lists. The index restarts at 0 because SelectedBlocks has
                    // shrunk. For example, picking block "A" twice draws it on the first pick; the
                    // second pick deletes its shape and leaves SelectedBlocks empty, so nothing is
                    // redrawn.
                    while (index <= SelectedBlocks.Count - 1)
                    {
                        string uniqId = SelectedBlocks[index].UniqID;
                        var SameBlocksIndex = ColoredBlocks.Where(x => string.Equals(x.UniqID, uniqId, StringComparison.CurrentCultureIgnoreCase)).ToList();
                        if (SameBlocksIndex.Count > 0)
                        {
                            for (int k = 0, loopTo1 = SameBlocksIndex.Count - 1; k <= loopTo1; k += 1)
                            {
                                Transaction DelTrans = new Transaction(doc, StringDecoder.ce(-177201911));
                                DelTrans.Start();
                                doc.Delete(SameBlocksIndex[k].DirectShapeId);
                                DelTrans.Commit();
                                ColoredBlocks = ColoredBlocks.Except(SameBlocksIndex).ToList();
                                SelectedBlocks = SelectedBlocks.Except(SameBlocksIndex).ToList();
                            }

                            index = 0;
                        }
                        else
                        {
                            index += 1;
                        }
                    }

                    // Only blocks that were not colored before remain here; each one gets its box
                    // drawn in the active view inside its own transaction.
                    ColoredBlocks.AddRange(SelectedBlocks);
                    for (int i = 0, loopTo2 = SelectedBlocks.Count - 1; i <= loopTo2; i++)
                    {
                        Transaction dsTrans = new Transaction(doc, StringDecoder.ce(-177201893));
                        dsTrans.Start();
                        SelectedBlocks[i].DrawBoundingBox(doc, app.Application.VersionNumber, (Autodesk.Revit.DB.View)doc.ActiveView);
                        dsTrans.Commit();
                    }
                }
                catch (Exception e)
                {
                    tg.RollBack();
                    e.ToString();
                    break;
                }
            }

            // The dialog loop runs inside one transaction. Cancel rolls it back, while OK, any
            // other result, or Yes without a pick commits it.
            Transaction Change = new Transaction(doc, StringDecoder.ce(-177201938));
            Change.Start();
            while (true)
            {
                // The flag is reset before each dialog, so a pick happens only if that dialog run
                // sets it to true again.
                RevitHelpers.isEnabled = false;
                var dlg1 = new frmBlocks(uidoc, doc);
                DialogResult result = dlg1.ShowDialog();
                if (result == DialogResult.Cancel)
                {
                    Change.RollBack();
                    return Result.Succeeded;
                }
                else if (result == DialogResult.OK)
                {
                    var mySettings = dlg1.Settings;
                    break;
                }
                else if (result == DialogResult.Yes)
                {
                    // With the flag set, the user picks an element whose Name becomes
                    // RevitHelpers.defaultName, and the dialog reopens.
                    if (RevitHelpers.isEnabled == true)
                    {
                        Reference ob = uidoc.Selection.PickObject(ObjectType.PointOnElement, new ClSelectInstanceFilter(doc), LocalizedStrings.GetLocalizedString6());
                        var el = doc.GetElement(ob);
                        RevitHelpers.defaultName = el.Name;
                        continue;
                    }
                }

                break;
            }

            Change.Commit();
            return Result.Succeeded;
        }

        /// <summary>
        /// Returns true when the file cannot be opened for exclusive read-write access; any
        /// exception counts, so a missing or unreadable path also gives true.
        /// </summary>
        public static bool IsFileInUse(string sFile)
        {
            try
            {
                using (var fileXls = new FileStream(sFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }

                return false;
            }
            catch (Exception ex)
            {
                Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
                return true;
            }
        }
    }
}
