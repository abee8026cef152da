/*
 * Switches a fixed set of updaters off and back on together. Each updater is identified by the
 * active add-in id paired with one of the listed GUIDs.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ModifyTopography.Others
{
    internal static class UpdaterManager
    {
        /// <summary>
        /// Both methods read this one list, so disabling and re-enabling always cover the same
        /// updaters.
        /// </summary>
        private static List<string> Guids = new List<string>
        {
            "8C5BCED9-424C-4F3A-8C5F-E769996B33B0",
            "C29377EB-01FE-4223-B7DC-566C7EBCC805",
            "90416E26-E25B-4CB5-A6C4-DAD641D11E35",
            "C5CD55C9-9E4E-44B5-BC38-D648DAFE756A",
            "6875C3D0-B6B6-44BF-BD40-8676FDD04FF4",
            "4C2FB55B-C6FE-488C-BE1B-79328CBC2193",
            "E1F455B7-61D7-4C9F-B4A3-7AB6525B728F",
            "7C3D44A3-4624-4A1E-9FE2-CBD5841FE331"
        };

        public static void DisableObjectOutlineUpdaters(UIApplication uiapp)
        {
            foreach (var guid in Guids)
            {
                var updateGuid = new System.Guid(guid);
                // Each call has its own try, so a failure for one id is ignored and the loop goes
                // on to the next GUID.
                try
                {
                    UpdaterRegistry.DisableUpdater(new UpdaterId(uiapp.Application.ActiveAddInId, updateGuid));
                }
                catch { }
            }
        }

        public static void EnabledObjectOutlineUpdaters(UIApplication uiapp)
        {
            foreach (var guid in Guids)
            {
                // Errors are swallowed per id, as in the disable loop; nothing reports which
                // updaters failed to re-enable.
                try
                {
                    UpdaterRegistry.EnableUpdater(new UpdaterId(uiapp.Application.ActiveAddInId, new System.Guid(guid)));
                }
                catch { }
            }
        }
    }
}
