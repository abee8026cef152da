/*
 * Lets the user pick one reference point during mesh-control editing, run as a Revit external
 * event. Execute checks the document and the command, locks the primary window, asks for a pick
 * limited by ReferencePointSelectionFilter, selects that element and resumes selection tracking
 * through SelectionHunterTab. Any exception, including a cancelled pick, disables updaters, stops
 * selection tracking and leaves the mesh-control edit mode.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ModifyTopography.Common;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Settings;
using ModifyTopography.Extensions;
using ModifyTopography.Others;
using ModifyTopography.Selection;
using ModifyTopography.Selection.SelectionFilters;
using ModifyTopography.Updaters;

namespace ModifyTopography.EditModes.MeshControlEditMode;

internal class MeshControlSelectionHandler : IExternalEventHandler
{
    public static ExternalEvent Instance;

    public string GetName() => "Mesh Control Selection External Handler";

    public void Execute(UIApplication uiapp)
    {
        var isValid = DocumentChecker.Validator(uiapp);
        if (!isValid) return;
        if (!PluginSettings.ModifyTopographyCommandIsValid) return;
        // The window stays disabled while the user picks; both the success path and the catch path
        // enable it again.
        PluginSettings.PrimaryWindow.IsEnabled = false;
        
        try
        {
            var uiDocument = GlobalSettings.UIdocument;
            uiDocument?.SetGraphicalView();
            var reference = GlobalSettings.UIdocument.Selection.PickObject(ObjectType.Element,
                        new ReferencePointSelectionFilter(), MLService.Translate("msgSelectPoint"));
            
            var element = GlobalSettings.Document.GetElement(reference);
            GlobalSettings.UIdocument.Selection.SetElementIds(new List<ElementId> { element.Id });
            SelectionHunterTab.Subscribe();   
            PluginSettings.PrimaryWindow.IsEnabled = true;
        }
        catch(Exception ex)
        {
            UpdaterRegistryManager.DisableUpdaters(GlobalSettings.Document);
            SelectionHunterTab.Unsubscribe();
            // Only a MeshControl mode is reset to None; any other current mode is kept, and its
            // visuals are redrawn below.
            if(EditModeManager.CurrentEditMode.Equals
                  (EditMode.MeshControl))
               EditModeManager.CurrentEditMode = EditMode.None;
            if (!PluginSettings.ModifyTopographyCommandIsValid) return;
            PluginSettings.PrimaryWindow.IsEnabled = false;
            EditModeManager.ChangeVisualForCurrentEditMode(EditModeManager.CurrentEditMode,true);
            PluginSettings.PrimaryWindow.IsEnabled = true;
        }
        
    }
}
