/*
 * Rebuilds the mesh-control sketch mesh as a Revit external event, when the density has changed or
 * a rebuild is forced. The mesh is created with updaters and selection tracking turned off, inside
 * one assimilated transaction group, and both are turned back on afterwards.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ModifyTopography.Common.Settings;
using ModifyTopography.Others;
using ModifyTopography.Selection;
using ModifyTopography.Updaters;

namespace ModifyTopography.EditModes.MeshControlEditMode;

internal class RebuildSketchMeshHandler : IExternalEventHandler
{
    public static bool PerformRebuild;
    public static ExternalEvent Instance;

    public string GetName() => "Rebuild Sketch Mesh External Handler";

    public void Execute(UIApplication uiapp)
    {
        var isValid = DocumentChecker.Validator(uiapp);
        if (!isValid) return;
        if (!PluginSettings.ModifyTopographyCommandIsValid) return;
        
        if(EditingSettings.MeshControlSettings.CurrentSketchMesh != null)
        {
            // The rebuild is skipped only when a sketch mesh exists, PreviousMeshDensity is not
            // -1, the density is unchanged and PerformRebuild is false; for example, density 5
            // with a previous density of 5 returns here.
            if(!MeshControl.PreviousMeshDensity.Equals(-1))
                if (EditingSettings.MeshControlSettings.MeshDensity.Equals(MeshControl.PreviousMeshDensity) &&
                    !PerformRebuild) 
                    return;
        }
        
        UpdaterRegistryManager.DisableUpdaters(GlobalSettings.Document);
        SelectionHunterTab.Unsubscribe();
        PluginSettings.PrimaryWindow.IsEnabled = false;
        
        using (TransactionGroup transGroup = new (GlobalSettings.Document))
        {
            transGroup.Start("Modify Topography Command");
            MeshControl.CreateSketchMesh();
            // Assimilate merges the group's transactions into a single undo entry.
            transGroup.Assimilate();
        }

        PluginSettings.PrimaryWindow.IsEnabled = true;
        UpdaterRegistryManager.RegisterOrEnableUpdaters(GlobalSettings.Document, GlobalSettings.Application);
    }
}
