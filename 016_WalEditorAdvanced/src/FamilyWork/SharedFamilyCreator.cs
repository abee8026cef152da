/*
 * Creates an empty family from the template, saves it to a temporary folder named after pathBase,
 * and loads it into doc. It then sets SharedFlagParameter through clParameter and names the family
 * after the main family. Finally it closes the new document, deletes its temporary files and
 * returns the loaded family.
 */
using Autodesk;
using Autodesk.Revit.DB;

using static WalEditorAdvanced.Translate.Keys;

namespace WalEditorAdvanced.FamilyWork
{
    internal static class SharedFamilyCreator
    {
        private const BuiltInParameter SharedFlagParameter = (BuiltInParameter)(-1012834);

        public static Family Run(Family family, string pathBase , Document doc)
        {
            Document new_Doc = FamilyDocCreator.Create(Transmitter.uiapp, Transmitter.pathToRFT);

            string tempPath = string.Empty;
            FamilySaver.SaveAs(new_Doc, pathBase, ref tempPath);
            var family_Second = FamilyLoader.Load(doc, new_Doc, string.Empty);


            Transaction tr = new Transaction(doc, T(1581564434));
            Fn.SetSwallowOption(tr);
            tr.Start();

            clParameter.Set(new_Doc, family_Second, SharedFlagParameter);

            FamilyRenamer.RenameSecondFamilyByNameMainFamily(doc, family, family_Second);

            tr.Commit();
            new_Doc.Close();

            FamilyFileDeleter.TempFiles(tempPath);
            return family_Second;
        }
    }
}
