/*
 * Collects the instances from Fn whose host id is among the element ids the updater reports as
 * deleted, and deletes them in a single call. It hands back a new CuttingManager through the out
 * parameter, which this code never fills.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace WalEditorAdvanced.Updaters.WallDeleteUpdater
{
    internal static class WallDeleteUpdaterHandler
    {
        public static void Run(UpdaterData data, out WalEditorAdvancedData.CuttingManager cuttingManager)
        {
            Document doc = data.GetDocument();
            cuttingManager = new WalEditorAdvancedData.CuttingManager();
            var m_deleteIds = data.GetDeletedElementIds().ToList();
            List<FamilyInstance> allFamilyInstances = Fn.GetFamilyInstancesGenericModel(doc);
            List<FamilyInstance> familyInstances = new List<FamilyInstance>();
            for (int i = 0; i < m_deleteIds.Count; i++)
            {
                // Instances with no host are skipped. If the deleted ids held the same id twice,
                // that host's instances would be added twice.
                List < FamilyInstance > matchingFamilies = allFamilyInstances.Where(
                    fi => fi.Host!=null && fi.Host.Id == m_deleteIds[i]).ToList();
                if(matchingFamilies.Count>0)
                {
                    familyInstances.AddRange( matchingFamilies );
                }
            }
            // Delete is called only when at least one hosted instance was found.
            if (familyInstances.Count != 0)
            {
                doc.Delete(Fn.ToIds(familyInstances));
            }
        }
        private static List<FamilyInstance> Filter(List<FamilyInstance> se)
        {
            return se.Where(s=>s.Host==null).ToList();
        }
    }
}
