using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace EnvParametersForToposolid
{
    /// <summary>
    /// Transaction names and the failure handler used while the parameters are created and probed.
    /// </summary>
    internal static class Messages
    {
        internal static class DeleteWarning
        {
            /// <summary>
            /// Drops the warnings that creating the throwaway toposolid raises, so the probe runs
            /// without a dialog.
            /// </summary>
            public static void DeleteDummyToposolid(object sender, FailuresProcessingEventArgs e)
            {
                e.GetFailuresAccessor().DeleteAllWarnings();
            }
        }

        internal static class TransactionNameAddParameterToDocument
        {
            public static string Message => "Add earthwork parameters";
        }

        internal static class TransactionNameCreateTempToposolid
        {
            public static string Message => "Create temporary toposolid";
        }

        internal static class TransactionNameGlobal
        {
            public static string Message => "Earthwork parameters";
        }
    }
}
