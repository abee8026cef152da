/*
 * Writes the four view range planes held in ViewRangeSettings onto each listed plan view inside
 * one Revit transaction. For each valid view it reads its PlanViewRange, replaces the level and,
 * when flagged, the offset of the top, bottom, cut and view depth planes, then writes it back. A
 * failure on any view rolls back the whole transaction and leaves the settings window open with
 * Apply enabled for a retry. After a commit the window is closed if CloseWindowRangeUI is set.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using ViewRangeControl.Entities;
using ViewRangeControl.Interface;
using GlobalVars = ViewRangeControl.Entities.GlobalVars;
using ViewRangeSettings = ViewRangeControl.Entities.ViewRangeSettings;
using WindowViewRangeUI = ViewRangeControl.Interface.WindowViewRangeUI;
using MLService = ViewRangeControl.Common.MLService;

namespace ViewRangeControl.ViewRange
{
    internal static class ViewRangeSetter
    {
        /// <summary>
        /// Set the view range parameters for views in list.
        /// </summary>
        public static void SetViewRangeForViews()
        {
            using (Transaction transaction = new Transaction(GlobalVars.Doc))
            {
                transaction.Start(MLService.Translate("transactGlobalViewRange"));
                // Index x is shared by ViewPlans and each AssociatedLevels list, so those lists
                // must line up one to one; skipped views still advance x, which keeps that
                // alignment.
                for (int x = 0; x < ViewRangeSettings.ViewPlans.Count; x++)
                {
                    // A view that is no longer a valid object is skipped rather than treated as a
                    // failure.
                    if (ViewRangeSettings.ViewPlans[x].IsValidObject)
                    {
                        PlanViewRange PlanViewRange;
                        try
                        {
                            PlanViewRange = ViewRangeSettings.ViewPlans[x].GetViewRange();
                            // ListViewRange is read by fixed position (0 top, 1 bottom, 2 cut
                            // plane, 3 view depth), so it needs at least four entries;
                            // AssociatedLevel chooses between one shared LevelId and a per-view
                            // level at index x.
                            if (!ViewRangeSettings.ListViewRange[0].AssociatedLevel)
                                PlanViewRange.SetLevelId(PlanViewPlane.TopClipPlane, ViewRangeSettings.ListViewRange[0].LevelId);
                            else
                                PlanViewRange.SetLevelId(PlanViewPlane.TopClipPlane, ViewRangeSettings.ListViewRange[0].AssociatedLevels[x]);
                            // The offset is set after the level and only when SetOffset is true;
                            // otherwise the view keeps its current offset value.
                            if (ViewRangeSettings.ListViewRange[0].SetOffset)
                                PlanViewRange.SetOffset(PlanViewPlane.TopClipPlane, ViewRangeSettings.ListViewRange[0].Offset);

                            if (!ViewRangeSettings.ListViewRange[1].AssociatedLevel)
                                PlanViewRange.SetLevelId(PlanViewPlane.BottomClipPlane, ViewRangeSettings.ListViewRange[1].LevelId);
                            else
                                PlanViewRange.SetLevelId(PlanViewPlane.BottomClipPlane, ViewRangeSettings.ListViewRange[1].AssociatedLevels[x]);
                            if (ViewRangeSettings.ListViewRange[1].SetOffset)
                                PlanViewRange.SetOffset(PlanViewPlane.BottomClipPlane, ViewRangeSettings.ListViewRange[1].Offset);

                            if (!ViewRangeSettings.ListViewRange[2].AssociatedLevel)
                                PlanViewRange.SetLevelId(PlanViewPlane.CutPlane, ViewRangeSettings.ListViewRange[2].LevelId);
                            else
                                PlanViewRange.SetLevelId(PlanViewPlane.CutPlane, ViewRangeSettings.ListViewRange[2].AssociatedLevels[x]);
                            if (ViewRangeSettings.ListViewRange[2].SetOffset)
                                PlanViewRange.SetOffset(PlanViewPlane.CutPlane, ViewRangeSettings.ListViewRange[2].Offset);

                            if (!ViewRangeSettings.ListViewRange[3].AssociatedLevel)
                                PlanViewRange.SetLevelId(PlanViewPlane.ViewDepthPlane, ViewRangeSettings.ListViewRange[3].LevelId);
                            else
                                PlanViewRange.SetLevelId(PlanViewPlane.ViewDepthPlane, ViewRangeSettings.ListViewRange[3].AssociatedLevels[x]);
                            if (ViewRangeSettings.ListViewRange[3].SetOffset)
                                PlanViewRange.SetOffset(PlanViewPlane.ViewDepthPlane, ViewRangeSettings.ListViewRange[3].Offset);

                            // Edits stay on the local PlanViewRange until written back here, and a
                            // view that rejects the combination throws into the catch below.
                            ViewRangeSettings.ViewPlans[x].SetViewRange(PlanViewRange);
                        }
                        catch (Exception)
                        {
                            TaskDialog.Show(MLService.Translate("tdTitleEnvironment"), MLService.Translate("tdCantSetViewRange"));
                            if (ViewRangeSettings.WindowViewRange != null)
                            {
                                try
                                {
                                    // Errors from the window are swallowed so the rollback below
                                    // always runs.
                                    ViewRangeSettings.WindowRoot.IsEnabled = false;
                                    ViewRangeSettings.WindowViewRange.Activate();
                                    (ViewRangeSettings.WindowViewRange as WindowViewRangeUI).buttonApply.IsEnabled = true;
                                }
                                catch { }
                            }
                            // Rolling back also undoes ranges already written to earlier views,
                            // and returning skips both the commit and the window close.
                            transaction.RollBack();
                            return;
                        }
                    }
                }
                transaction.Commit();
            }
            // Reached only after a successful commit.
            if (ViewRangeSettings.CloseWindowRangeUI)
            {
                if (ViewRangeSettings.WindowViewRange is WindowViewRangeUI)
                { try { (ViewRangeSettings.WindowViewRange as WindowViewRangeUI).Close(); } catch { } }
            }
        }
    }
}
