using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ModifyTopography.Common.Settings;
using ModifyTopography.Others;
using ModifyTopography.Selection;
using ModifyTopography.Updaters;

namespace ModifyTopography.EditModes.MeshControlEditMode
{
    // This is the rebuild external event handler for the mesh control edit mode
    // to rebuild the sketch mesh
    class RebuildSketchMeshHandler : IExternalEventHandler
    {
        /// <summary>
        /// When set, forces a rebuild even though the density is unchanged.
        /// </summary>
        public static bool PerformRebuild;
        public static ExternalEvent Instance;
        public string GetName() => "Rebuild Sketch Mesh External Handler";

        public void Execute(UIApplication uiapp)
        {
            // Validate the document
            var isValid = DocumentChecker.Validator(uiapp);
            if (!isValid) return;

            // Exit if this command has exited
            if (!PluginSettings.ModifyTopographyCommandIsValid) return;

            // Check for density change
            if (EditingSettings.MeshControlSettings.CurrentSketchMesh != null)
                if (!MeshControl.PreviousMeshDensity.Equals(-1d))
                    if (EditingSettings.MeshControlSettings.MeshDensity.Equals(MeshControl.PreviousMeshDensity) &&
                        !PerformRebuild)
                        return;

            // Updaters and the selection tab are switched off so the transactions in
            // CreateSketchMesh do not trigger them.
            UpdaterRegistryManager.DisableUpdaters(GlobalSettings.Document);
            SelectionHunterTab.Unsubscribe();

            PluginSettings.PrimaryWindow.IsEnabled = false;

            try
            {
                using (var tr = new TransactionGroup(GlobalSettings.Document))
                {
                    tr.Start("Modify Topography Command");

                    MeshControl.CreateSketchMesh();

                    // Assimilate merges the inner transactions into one undo entry.
                    tr.Assimilate();
                }
            }
            finally
            {
                PluginSettings.PrimaryWindow.IsEnabled = true;

                // Updaters come back on after the rebuild, whether or not it completed.
                UpdaterRegistryManager.RegisterOrEnableUpdaters(GlobalSettings.Document, GlobalSettings.Application);
            }
        }
    }
}
