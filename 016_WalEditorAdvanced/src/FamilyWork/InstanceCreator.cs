/*
 * Activates a type of the given family and places one non-structural instance of it in a single
 * transaction. The instance goes at PosAbsolute through doc.Create when Pof is Project, and at
 * PosRelative through doc.FamilyCreate otherwise.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System.Linq;
using WalEditorAdvanced.Enums;
using static WalEditorAdvanced.Translate.Keys;

namespace WalEditorAdvanced.FamilyWork
{
    internal static class InstanceCreator
    {
        public static FamilyInstance Create(Document doc, Family fm, string wallId , ProjectOrFamily Pof, XYZ PosAbsolute, XYZ PosRelative)
        {
            // The type used is the first one whose Id text differs from wallId.
            var elementid = fm.GetFamilySymbolIds().Where(x => x.ToString() != wallId).FirstOrDefault();
            FamilySymbol fSymbol = doc.GetElement(elementid) as FamilySymbol;

            Transaction tr = new Transaction(doc, T(1581564590));
            Fn.SetSwallowOption(tr);
            tr.Start(T(1581564592));
            fSymbol.Activate();


            FamilyInstance fInst;
            if (Pof == ProjectOrFamily.Project)
                fInst = doc.Create.NewFamilyInstance(PosAbsolute, fSymbol, StructuralType.NonStructural);
            else
                fInst = doc.FamilyCreate.NewFamilyInstance(PosRelative, fSymbol, StructuralType.NonStructural);


            tr.Commit();

            return fInst;
        }
    }
}
