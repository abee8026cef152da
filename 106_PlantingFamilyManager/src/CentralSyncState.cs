/*
 * Tracks whether a synchronize-with-central is in progress as one static flag: the synchronizing
 * handler sets it, the synchronized handler clears it, and FamilySymbolUpdater reads it to skip
 * work meanwhile.
 */
namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI.Events;
using Autodesk.Windows;
using PlantingFamilyManager.Handlers;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Events;

internal static class CentralSyncState
{
    /// <summary>
    /// Starts false, so work proceeds until a synchronizing event arrives.
    /// </summary>
    private static bool synchronizing;

    public static bool GetSynchronizing()
    {
        return CentralSyncState.synchronizing;
    }

    public static void SetSynchronizing(bool a)
    {
        CentralSyncState.synchronizing = a;
    }

    public static void OnDocumentSynchronizing(object a, DocumentSynchronizingWithCentralEventArgs e)
    {
        CentralSyncState.synchronizing = true;
    }

    public static void OnDocumentSynchronized(object a, DocumentSynchronizedWithCentralEventArgs e)
    {
        CentralSyncState.synchronizing = false;
    }
}
