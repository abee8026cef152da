using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Puts the tool's updaters on the document, and takes them off. Their triggers:
/// a change of the region's family instance refreshes the cached region solid (UpdaterRegistration);
/// its deletion rebuilds it from that solid (DocumentUpdater2, RefreshHandler);
/// a change of the point cloud puts the analysis back on the whole cloud (DocumentUpdater, RefreshHandler2).
/// </summary>
internal static class UpdaterRegistration2
{
    public static void RegisterUpdaters(Document document, bool isOptional)
    {
        var updaters = new List<IUpdater> { new UpdaterRegistration(document), new DocumentUpdater2(document), new DocumentUpdater(document) };

        foreach (var updater in updaters)
        {
            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId(), document))
            {
                UpdaterRegistry.RegisterUpdater(updater, document, isOptional);
            }

            UpdaterRegistry.RemoveAllTriggers(updater.GetUpdaterId());
        }

        if (SessionState.ContourInstance?.IsValidObject == true)
        {
            var region = new List<ElementId> { SessionState.ContourInstance.Id };
            UpdaterRegistry.AddTrigger(UpdaterRegistration.UpdaterId, document, region, Element.GetChangeTypeGeometry());
            UpdaterRegistry.AddTrigger(DocumentUpdater2.Id, document, region, Element.GetChangeTypeElementDeletion());
        }

        if (SessionState.SelectedPointCloud?.IsValidObject == true)
        {
            UpdaterRegistry.AddTrigger(DocumentUpdater.UpdaterIdentity, document, new List<ElementId> { SessionState.SelectedPointCloud.Id }, Element.GetChangeTypeGeometry());
        }
    }

    public static void UnregisterUpdaters(Document document)
    {
        foreach (var id in new[] { UpdaterRegistration.UpdaterId, DocumentUpdater2.Id, DocumentUpdater.UpdaterIdentity })
        {
            if (UpdaterRegistry.IsUpdaterRegistered(id, document))
            {
                UpdaterRegistry.UnregisterUpdater(id, document);
            }
        }
    }
}
