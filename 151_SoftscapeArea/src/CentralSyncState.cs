namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB.Events;

/// <summary>
/// Process-wide flag that is set while a document synchronises with central and cleared once
/// synchronisation finishes.
/// </summary>
internal static class CentralSyncState
{
    private static bool _isSyncing;

    public static bool IsSyncing()
    {
        return _isSyncing;
    }

    public static void SetSyncing(bool value)
    {
        _isSyncing = value;
    }

    /// <summary>
    /// Sets the flag before synchronisation starts; if the synchronised event never arrives, the
    /// flag stays true until SetSyncing clears it.
    /// </summary>
    public static void OnDocumentSynchronizing(object sender, DocumentSynchronizingWithCentralEventArgs e)
    {
        _isSyncing = true;
    }

    public static void OnDocumentSynchronized(object sender, DocumentSynchronizedWithCentralEventArgs e)
    {
        _isSyncing = false;
    }
}
