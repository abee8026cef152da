/*
 * Watches the Revit ribbon's Modify tab for changes of its Title property and treats each change
 * as a cue to re-check the current selection in mesh-control mode. Subscribe and Unsubscribe
 * attach and detach the handler and record the state in IsEnabled. The handler keeps listening
 * while the selection is a single element from SourceElementIds. It also recovers when a
 * remembered element from the source set can be reselected. If the command is no longer valid it
 * simply unsubscribes; any other selection makes it unsubscribe and raise the mesh-control
 * selection external event.
 */
#region Namespaces

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Windows;
using ModifyTopography.Common.Settings;
using ModifyTopography.EditModes.MeshControlEditMode;
using ModifyTopography.Others;

#endregion

namespace ModifyTopography.Selection;

internal static class SelectionHunterTab
{
    public const string ModifyTabName = "Modify";

    private const string PropertyName = "Title";

    /// <summary>
    /// Looked up once at type initialization. It is null if the ribbon has no Modify tab at that
    /// moment, so Subscribe and Unsubscribe repeat the lookup.
    /// </summary>
    private static RibbonTab _modifyTab = ComponentManager.Ribbon.Tabs.FirstOrDefault(x => x.Id.Equals(ModifyTabName));
    public static bool IsEnabled = false;

    public static List<ElementId> SourceElementIds = new();
    public static List<Element> SelectedElements = new();

    public static void Subscribe()
    {
        if (_modifyTab == null)
            _modifyTab = ComponentManager.Ribbon.Tabs.FirstOrDefault(x => x.Id.Equals(ModifyTabName));

        // Because this uses +=, calling Subscribe twice attaches the handler twice.
        _modifyTab.PropertyChanged += SelectionChangedEvent;

        IsEnabled = true;
    }

    public static void Unsubscribe()
    {
        if (_modifyTab == null)
            _modifyTab = ComponentManager.Ribbon.Tabs.FirstOrDefault(x => x.Id.Equals(ModifyTabName));

        _modifyTab.PropertyChanged -= SelectionChangedEvent;

        IsEnabled = false;
    }

    public static void SelectionChangedEvent(object sender, PropertyChangedEventArgs args)
    {
        // Changes to other tab properties are ignored; only Title changes run the checks below.
        if (!args.PropertyName.Equals(PropertyName)) return;

        // When the application is gone or the document check fails, nothing happens and the
        // subscription stays in place.
        if (GlobalSettings.UIapplication?.IsValidObject != true || !DocumentChecker.Validator(GlobalSettings.UIapplication))
            return;


        if (!PluginSettings.ModifyTopographyCommandIsValid)
        {
            Unsubscribe();
            return;
        }

        // With no source ids no selection can be valid, so control goes straight to the selection
        // handler.
        if (!SourceElementIds.Any())
        {
            Unsubscribe();
            PluginSettings.ExternalEventRequest = MeshControlSelectionHandler.Instance.Raise();
            return;
        }

        var selectedElementIds = GlobalSettings.UIdocument.Selection.GetElementIds().ToList();

        if (!selectedElementIds.Count.Equals(1))
        {
            // When the selection is empty or holds several elements, a remembered id from the
            // source set is reselected instead. The stored id is then cleared, so this recovery is
            // used once before later calls fall through to the handler.
            if (EditingSettings.MeshControlSettings.SelectedElementId != null)
                if (SourceElementIds.Any(x =>
                        x.Equals(EditingSettings.MeshControlSettings.SelectedElementId)))
                {
                    GlobalSettings.UIdocument.Selection.SetElementIds(new List<ElementId>
                        { EditingSettings.MeshControlSettings.SelectedElementId });
                    EditingSettings.MeshControlSettings.SelectedElementId = null;
                    return;
                }

            Unsubscribe();
            PluginSettings.ExternalEventRequest = MeshControlSelectionHandler.Instance.Raise();
            return;
        }

        // A single selected element that is among the source ids leaves the subscription in place
        // and does nothing more.
        var isValid = SourceElementIds.Any(x => x.Equals(selectedElementIds.First()));
        if (!isValid)
        {
            Unsubscribe();
            PluginSettings.ExternalEventRequest = MeshControlSelectionHandler.Instance.Raise();
            return;
        }
    }
}
