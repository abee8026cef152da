/*
 * Wall type helpers. ChangeWallTypeThickness duplicates the first WallType the collector yields
 * under a new name and gives it a single layer of the requested width, inside a VTransaction
 * controlled by withTransaction. FindUniqueWallTypeName appends _1, _2 and so on to a base name
 * until no wall type in the document has that name.
 */
using Autodesk.Revit.DB;

using System.Linq;

using WalEditorAdvanced.Common;



namespace WalEditorAdvanced.WallTypeWork

{

    static class WallTypeService

    {

        /// <summary>

        /// Создаёт копию первого найденного типа стены с новым именем и задаёт ей толщину.

        /// </summary>

        public static WallType ChangeWallTypeThickness(Document doc, double thickness, string newName, bool withTransaction = true)

        {

            var wallTypes = new FilteredElementCollector(doc)
            .OfClass(typeof(WallType))
            .WhereElementIsElementType()

            .Cast<WallType>();



            // The choice depends only on collector order, not on any wall; with no wall types this
            // is null and Duplicate below throws.
            var wallType = wallTypes.FirstOrDefault();



            WallType newType = null;
            var transaction = new VTransaction(doc, "Создать новый тип на основе тек. типа основной стены", withTransaction);
            transaction.Start();
            newType = wallType.Duplicate(newName) as WallType;



            // A single layer, so the new type's total width equals thickness in the document's
            // internal length units.
            var compoundStructureLayers = new System.Collections.Generic.List<CompoundStructureLayer>
            {
                new()
                {
                    Width = thickness
                }

            };





            var compoundStructure = CompoundStructure.CreateSimpleCompoundStructure(compoundStructureLayers);



            // withTransaction false expects the caller to hold an open transaction.
            newType.SetCompoundStructure(compoundStructure);
            transaction.Commit();



            return newType;

        }



        public static string FindUniqueWallTypeName(Document doc, string baseName)

        {
            var existingNames = new System.Collections.Generic.List<string>(

                from wallType in new FilteredElementCollector(doc).OfClass(typeof(WallType)).Cast<WallType>()

                select wallType.Name);

            // Example: base "W" with "W" and "W_1" already taken tries "W", then "W_1", and
            // returns "W_2"; the comparison is case-sensitive.
            int suffix = 1;

            string uniqueName = baseName;

            while (existingNames.Contains(uniqueName))
            {
                uniqueName = $"{baseName}_{suffix}";

                suffix++;
            }

            return uniqueName;
        }



    }

}
