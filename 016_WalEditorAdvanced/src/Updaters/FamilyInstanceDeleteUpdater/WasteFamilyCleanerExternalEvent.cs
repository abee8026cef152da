/*
 * Deletes families in the active document whose category name equals the fixed category string and
 * whose name, with ► markers removed, equals the Name of some item from
 * Fn.GetFamilyInstancesGenericModel. Execute stores the document in the field and filters names
 * through GetInstancesMaybyDeleted. Each surviving name goes to Delaite, which searches again and
 * deletes every match in its own VTransaction.
 */
using System;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;


using UIFrameworkServices;

using WalEditorAdvanced.Enums;

using WallCastCreator.Common;

namespace WalEditorAdvanced.Updaters.FamilyInstanceDeleteUpdater
{
    public class WasteFamilyCleanerExternalEvent : IExternalEventHandler
    {
        private Document doc;
        public WasteFamilyCleanerExternalEvent()
        {
        }
        public void Execute(UIApplication app)
        {
            doc = app.ActiveUIDocument.Document;
            Fn.GetFamily(doc).Where(f => f.FamilyCategory.Name == "Общая модель").ToList().
                Where(f => GetInstancesMaybyDeleted(f.Name)).Select(f => f.Name).ToList().
                ForEach(n => Delaite(n));
        }

        private void Delaite(string s)
        {
            // Example: "►Cast" gives "cast" and findedName "cast.rfa", so families named either
            // way, in any letter case, are deleted.
            string nameYestWall = s.Replace("►", string.Empty).ToLower();
            string findedName = nameYestWall + (".rfa").Replace("►", string.Empty).ToLower();

            var typeToDelete = Fn.GetFamily(doc).Where(f => f.FamilyCategory.Name == "Общая модель" && (f.Name.Replace("►", string.Empty).ToLower() == nameYestWall || f.Name.Replace("►", string.Empty).ToLower() == findedName)).ToList();
            
            VTransaction tr = new VTransaction(doc, "Deleting types families", true);
            tr.Start();
            typeToDelete.ForEach(d => d.Document.Delete(d.Id));
            tr.Commit();

        }
        private bool GetInstancesMaybyDeleted(string s)
        {
            // Unlike Delaite, this comparison keeps letter case.
            if (Fn.GetFamilyInstancesGenericModel(doc).Where(f => f.Name == s.Replace("►", string.Empty)).ToList().Count == 0)
                return false;

            return true;
        }
        public string GetName()
        {
            return "Chain break.";
        }

    }
}
