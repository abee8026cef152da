/*
 * Handles the event that sets up a selection region for the grid. When a region already exists, it
 * rebuilds the grid over that region and enables the skip-region button and object picking.
 * Otherwise it lets the user draw a region inside a transaction group that is then rolled back,
 * saving the view before the rollback and restoring it after. Nothing runs unless the document
 * check passes and the command is still valid.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using ModifyTopography.Builders;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Entities.ModifyTopographyEntities;
using ModifyTopography.Common.Entities.StateController;
using ModifyTopography.Common.Settings;
using ModifyTopography.Common.Transactions;
using ModifyTopography.EditModes;
using ModifyTopography.EditModes.MeshControlEditMode;
using ModifyTopography.Geometry;
using ModifyTopography.Others;
using ModifyTopography.Selection;
using ModifyTopography.SelectionRegion;
using ModifyTopography.UI.Tools;
using ModifyTopography.UI.Windows.Primary;
using ModifyTopography.Updaters;
using ModifyTopography.Visual;

namespace ModifyTopography.Handlers.ExternalEvents.EditModeHandlers
{
    internal class DrawSelectionRegionHandler :IExternalEventHandler
    {
        public static ExternalEvent Instance;
        
        public string GetName() => "Draw Selection Region External Handler";
        public void Execute(UIApplication uiapp)
        {
            var flag = DocumentChecker.Validator(uiapp);
            if (!flag)
                return;
            
            if (PluginSettings.ModifyTopographyCommandIsValid)
            {

                // The old grid is removed on both branches, but only the branch with a region
                // builds a new one.
                GridBuilder.RemoveGrid();
                if (EditingSettings.GridSettings.Region != null)
                {
                    GridBuilder.CreateGrid(true);
                    PluginSettings.PrimaryWindow.btnSkipSelectedRegion.IsEnabled = true;
                    PickObjectManager.IsEnabled = true;
                }
                else
                {
                    using (var transactionGroup = new TransactionGroup(GlobalSettings.Document))
                    {
                        transactionGroup.Start("Modify Topography Command");
                        SelectionRegionManager.DrawRegion();

                        PluginSettings.ViewNavigator = new ViewNavigator();
                        PluginSettings.ViewNavigator.Save(GlobalSettings.UIdocument);
                        // Rolling back discards the document changes made while drawing; the view
                        // was saved just before so it can be reapplied afterwards.
                        transactionGroup.RollBack();
                    }

                    try
                    {
                        // Any failure in restoring the view is swallowed so the handler still ends
                        // normally.
                        PluginSettings.ViewNavigator?.Restore();
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }
        }
    }
}
