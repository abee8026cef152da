/*
 * Tracks whether a synchronize-with-central is running. The synchronizing event sets the shared
 * IsSyncActive flag and the synchronized event clears it.
 */
using Autodesk.Revit.DB.Events;

namespace ModifyTopography.Messages
{
    internal static class SynchronizationWithCentral
    {
        internal static bool IsSyncActive;

        public static void DocumentSynchronizingWithCentral(object sender, DocumentSynchronizingWithCentralEventArgs args)
        {
            IsSyncActive = true;
        }

        public static void DocumentSynchronizedWithCentral(object sender, DocumentSynchronizedWithCentralEventArgs args)
        {
            IsSyncActive = false;
        }
    }
}
