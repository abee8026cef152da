/*
 * Collects the family instances made from a set of walls, keeps one, deletes the others and moves
 * the kept one to a given point. For MainShared.Main it keeps the first instance. It also deletes
 * the nested instances inside that instance's family and every project family named like them. For
 * MainAndShared it keeps the first instance whose family document passes SecondDocument.isExist,
 * or the first instance if none passes. Any other value deletes nothing.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using WalEditorAdvanced.Enums;
using WalEditorAdvanced.FamilyWork;

namespace WalEditorAdvanced.General
{
    internal static class CleanerMixedCorrelationInstances
	{
		/// <summary>
		/// Every branch reads index 0, so at least one matching instance must exist. The family
		/// document opened for Main is closed without saving.
		/// </summary>
		public static FamilyInstance Run(List<Wall> walls, XYZ where, ISolidLocation solidLocation, MainShared correlationType)
		{
			var doc = walls.ZeroElem().Document;
			var instances = GetNewSolidInstances(walls, solidLocation);

			if(correlationType == MainShared.Main)
			{
				DeleteUncorrentFamilyInstance(doc, instances, 0, true);
				var familyDoc = doc.EditFamily(instances[0].GetFamily());
				DeleteAllShared(doc, familyDoc);
				familyDoc.Close(false);
			}

			if(correlationType == MainShared.MainAndShared)
			{
				if (!TryGetSharedInstanceFromCorrentSmallestSize(instances, out var goodFamilyPosition))
				{
					DeleteUncorrentFamilyInstance(doc, instances, 0, true);
				}
				else
				{
					DeleteUncorrentFamilyInstance(doc, instances, goodFamilyPosition, true);
					// When goodFamilyPosition is not 0, the instance in slot 0 was deleted above,
					// so slot 0 is overwritten with the kept one.
					instances[0] = instances[goodFamilyPosition];
				}

			}

			// The kept instance is at index 0 and is moved.
			instances[0].MoveTo(where);
			return instances[0];
		}

        private static bool TryGetSharedInstanceFromCorrentSmallestSize(List<FamilyInstance> instances, out int position)
        {
            position = -1;
            for (int i = 0; i < instances.Count; i++)
            {
                if (SecondDocument.isExist(instances[i].GetFamilyDocument()))
                {
                    position = i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Takes the family name from the first nested instance and deletes all nested instances in
        /// the family document. It then deletes the project families with that name. With no nested
        /// instances it does nothing.
        /// </summary>
        private static void DeleteAllShared(Document doc, Document familyDoc)
		{
			var instances = familyDoc.GetFamilyInstances();
			if(instances.Count == 0)
				return;

			var ds = instances[0];

			var name = ds.GetFamily().Name;
			var trans = new VTransaction(familyDoc, "2");
			trans.Start();
			instances.ForEach(f => familyDoc.Delete(f.Id));
			trans.Commit();

			var allFamilies = doc.GetFamily().Where(f => f.Name == name).ToList();
			var trans2 = new VTransaction(doc, "1");
			trans2.Start();
			allFamilies.ForEach(f => doc.Delete(f.Id));
			trans2.Commit();
		}

		private static void DeleteUncorrentFamilyInstance(Document doc, List<FamilyInstance> instances, int sizeFamilyId, bool isNeedTransaction)
		{
			for(int i = 0; i < instances.Count; i++)
			{
				if(i != sizeFamilyId)
				{
					var trans2 = new VTransaction(doc, "22", isNeedTransaction);
					trans2.Start();
					doc.Delete(instances[i].Id);
					trans2.Commit();
				}
			}
		}

		/// <summary>
		/// Produces one entry per wall that passes WallFilter, filters the entries by
		/// FamilyIdFilter, and reduces them to one instance per name through
		/// FamilyInstanceNameComparer.
		/// </summary>
		private static List<FamilyInstance> GetNewSolidInstances(List<Wall> walls, ISolidLocation solidLocation)
		{
			Document doc = walls.ZeroElem().Document;

			return walls.
				Where(solidLocation.WallFilter).
				Select(w => w.GetAllInstancesIdsCreatedFromWall()).
				ToList().
				Where(solidLocation.FamilyIdFilter).
				ToList().
				Select(w => (FamilyInstance)doc.GetElement(w)).
				Distinct(new FamilyInstanceNameComparer()).
				ToList();
		}
	}
}
