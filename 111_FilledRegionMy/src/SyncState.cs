/*
 * A static flag is set when a document starts synchronizing with central and cleared when it
 * finishes; both updaters skip work while it is set.
 */
using Autodesk.Revit.DB.Events;

internal static class SyncState
{
    internal static bool IsSynchronizing;

    public static void OnDocumentSynchronizing(object sender, DocumentSynchronizingWithCentralEventArgs arg)
    {
        IsSynchronizing = true;
    }
    
    public static void OnDocumentSynchronized(object sender, DocumentSynchronizedWithCentralEventArgs arg)
    {
        IsSynchronizing = false;
    }
}
