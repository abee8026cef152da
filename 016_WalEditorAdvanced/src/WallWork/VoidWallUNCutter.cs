/*
 * Removes instance void cuts from walls. ReadFromStorageAndUNCut gathers the instance elements
 * from each wall's stored top and bottom id fields, merges them with Union, and calls UNCut for
 * every instance against every listed wall, so 3 instances and 2 walls give 6 calls. With
 * IsNeedTransaction true, UNCut opens its own transaction and skips instances whose FF count is
 * zero. With it false, UNCut passes the flag to a VTransaction instead.
 */
using Autodesk.Revit.DB;

using System.Collections.Generic;

using System.Linq;

using WalEditorAdvanced.Common;

using WalEditorAdvanced.FamilyWork;

using WalEditorAdvanced.StorageWork;



namespace WalEditorAdvanced.WallWork

{

    class VoidWallUNCutter

    {



        /// <summary>

        /// Снимает со стен вырезание экземплярами, Id которых записаны в хранилище стен

        /// </summary>

        public static void ReadFromStorageAndUNCut(List<Wall> instanceWalls, bool IsNeedTransaction = true)

        {

            // Built once, so each wall is tested against the instances stored on all the walls,
            // not only its own.
            List<Element> uncuts = CreateListOfInstances(instanceWalls);



            for (int index = 0; index < uncuts.Count; index++)

            {

                instanceWalls.ForEach(

                    wall =>


                        UNCut(uncuts[index], wall, IsNeedTransaction)

                );

            }

        }



        public static void UNCut(Element instance, Wall wall, bool IsNeedTransaction = true)

        {

            var fInstance = instance.ToFamilyInstance();

            // The zero-count skip applies only in the transaction mode; without it every instance
            // is processed.
            if (IsNeedTransaction && CountFFInInstance.Get(fInstance) == 0) return;





            var doc = instance.Document;

            if (IsNeedTransaction)

                using (Transaction t = new Transaction(doc))

                {
                    t.SetSwallowOption();

                    t.Start(TransactionN.CutTransactionName);

                    // Checking first makes the call do nothing for a wall that this instance does
                    // not cut.
                    if (InstanceVoidCutUtils.InstanceVoidCutExists(wall, instance))

                        InstanceVoidCutUtils.RemoveInstanceVoidCut(doc, wall, instance);


                    t.Commit();

                }

            else

            {

                VTransaction t = new VTransaction(doc, TransactionN.CutTransactionName, IsNeedTransaction);

                t.Start();

                if (InstanceVoidCutUtils.InstanceVoidCutExists(wall, instance))

                    InstanceVoidCutUtils.RemoveInstanceVoidCut(doc, wall, instance);



                t.Commit();

            }

        }





        /// <summary>
        /// Resolves the ids stored under location.InstanceId on each wall through ToElement,
        /// skipping pieces that are empty or equal to the text compared below.
        /// </summary>
        static List<Element> CreateListOfInstances(List<Wall> instances, ISolidLocation location)

        {

            List<Element> list = new List<Element>();

            // Returns early because the document is taken from the first wall.
            if (instances.Count == 0) return list;



            Document doc = instances.ZeroElem().Document;



            for (int i = 0; i < instances.Count; i++)

            {

                var elementStorage = new ElementStorage(instances[i]);

                var stringIndexes = elementStorage.VRead(location.InstanceId);



                var compliant = stringIndexes.ToListOfString(',').Trim();



                foreach (var item in compliant)

                {

                    if (item == string.Empty || item == "Отсутствует") continue;



                    list.Add(item.ToElement(doc));

                }

            }



            return list;

        }



        static List<Element> CreateListOfInstances(List<Wall> instances)

        {
            var topInstances = CreateListOfInstances(instances, new TopSolidLocation());
            var bottomInstances = CreateListOfInstances(instances, new BottomSolidLocation());



            // Union keeps only the distinct elements, as judged by Element equality, from both
            // sides.
            topInstances = topInstances.Union(bottomInstances).ToList();
            return topInstances;

        }

    }

}
