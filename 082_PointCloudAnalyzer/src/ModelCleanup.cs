using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Removes what the tool put into the model for the session: the region's families and their instances
/// (named with SessionState.SecondaryCaption).
/// </summary>
internal static class ModelCleanup
{
    /// <summary>
    /// unregisterUpdaters first takes the tool's updaters off the document, so that removing the region's
    /// instance does not set them off.
    /// </summary>
    public static void PurgeModel(bool unregisterUpdaters)
    {
        var document = RevitSession.Document;

        if (unregisterUpdaters)
        {
            UpdaterRegistration2.UnregisterUpdaters(document);
        }

        var ids = new List<ElementId>();
        ids.AddRange(new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
            .Where(instance => instance.Symbol?.Name?.StartsWith(SessionState.SecondaryCaption) == true)
            .Select(instance => instance.Id));
        ids.AddRange(new FilteredElementCollector(document).OfClass(typeof(Family))
            .Where(family => family.Name?.StartsWith(SessionState.SecondaryCaption) == true)
            .Select(family => family.Id));

        if (ids.Count == 0)
        {
            return;
        }

        using (var transaction = new Transaction(document))
        {
            transaction.Start("Remove the point cloud region");
            document.Delete(ids);
            transaction.Commit();
        }
    }
}
