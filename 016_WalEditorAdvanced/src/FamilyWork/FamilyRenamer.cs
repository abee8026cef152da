/*
 * Renames families and their first type in a Revit document, with each change made in its own
 * transaction. The string overload of Rename finds the family by name, gives it an Id-based name
 * through the Family overload, and then renames its type through Fn. The static pair names a
 * second family after a main family and then renames the second family's first type, passing
 * subProcess on to VTransaction.
 */
using Autodesk.Revit.DB;
using System.Linq;
using static WalEditorAdvanced.Translate.Keys;

namespace WalEditorAdvanced.FamilyWork
{
    internal class FamilyRenamer : IRenamer
    {
        public FamilyRenamer()
        {
        }

        public Family Rename(Document doc, string ElId)
        {
            // First throws when no family from Fn.GetFamily(doc) has a name exactly equal to ElId.
            var family = Fn.GetFamily(doc)
                .Where( x => x.Name == ElId)
                .First();

            Rename(doc, family);
            Fn.RenameFamilySymbol(family, T(1581564895), true);
            return family;
        }


        public Family Rename(Document doc, Family fm, string addName = "")
        {
            var tran = new Transaction(doc, T(1581564718));
            tran.Start();
            // The name joins a translated prefix, the family's element Id, a translated separator
            // and addName, so two families get different names even when addName is the same.
            fm.Name = T(1581564731) + fm.Id.ToString() + T(1581564683) + addName;
            tran.Commit();

            return fm;
        }

        public static void RenameSecondFamilyByNameMainFamily(Document doc, Family mainFamily, Family secondFamily, bool subProcess = false)
        {
            var tran = new VTransaction(doc, T(1581564718), subProcess);
            tran.Start();
            secondFamily.Name = mainFamily.Name.ToString() + T(1581564029);
            tran.Commit();

            RenameFamilySymbol(doc, secondFamily, T(1581564895), subProcess);
        }
        
        public static void RenameFamilySymbol(Document doc, Family secondFamily, string postfixName, bool subProcess = false)
        {
            var famSymbolIds = secondFamily.GetFamilySymbolIds().Cast<ElementId>().ToList();

            var tran = new VTransaction(doc, T(1581564778), subProcess);

            tran.Start();
            // Only the first type listed by GetFamilySymbolIds is renamed, and a family with no
            // types makes the [0] index throw.
            var fs = doc.GetElement(famSymbolIds[0]);
            fs.Name = postfixName;
            tran.Commit();

        }
    }
}
