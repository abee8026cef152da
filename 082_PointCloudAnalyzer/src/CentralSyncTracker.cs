using Autodesk.Revit.DB.Events;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Whether the document is being synchronised with its central model: the updaters skip the changes a
/// synchronisation makes.
/// </summary>
internal static class CentralSyncTracker
{
    public static bool IsSynchronizing;

    public static void OnDocumentSynchronized(object sender, DocumentSynchronizedWithCentralEventArgs e)
    {
        IsSynchronizing = false;
    }

    public static void OnDocumentSynchronizing(object sender, DocumentSynchronizingWithCentralEventArgs e)
    {
        IsSynchronizing = true;
    }
}
