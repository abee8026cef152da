using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using WalEditorAdvancedData;

namespace WalEditorAdvanced.FamilyWork
{
    /// <summary>
    /// Makes the cutting free forms (voids) of a family document from the pairs' solids.
    /// </summary>
    internal static class FFVoidCreator
    {
        /// <summary>Both solids of every pair go into doc.</summary>
        public static void Run(LstPairSolid pairs, Document doc) =>
            Create(doc, pairs.pairSolids.SelectMany(p => p.GetSolids()));

        /// <summary>
        /// Top solids go into the main family, bottom solids into its second (nested) family, or into
        /// the main one when there is no second document.
        /// </summary>
        public static void Run(LstPairSolid pairs, Document docMain, Document docSecond)
        {
            Create(docMain, pairs.pairSolids.Select(p => p.solidTop));
            Create(docSecond ?? docMain, pairs.pairSolids.Select(p => p.solidBot));
        }

        private static void Create(Document doc, IEnumerable<Solid> solids)
        {
            var list = solids.Where(s => s != null).ToList();
            if (list.Count == 0)
                return;
            using var transaction = new Transaction(doc, nameof(FFVoidCreator));
            transaction.Start();
            foreach (var solid in list)
                FreeFormElement.Create(doc, solid).get_Parameter(BuiltInParameter.ELEMENT_IS_CUTTING).Set(1);
            doc.OwnerFamily?.get_Parameter(BuiltInParameter.FAMILY_ALLOW_CUT_WITH_VOIDS)?.Set(1);
            transaction.Commit();
        }
    }
}
