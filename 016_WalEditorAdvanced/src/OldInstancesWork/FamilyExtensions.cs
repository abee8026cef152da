using Autodesk.Revit.DB;

namespace WalEditorAdvanced.OldInstancesWork
{
    internal static class FamilyExtensions
    {
        /// <summary>
        /// The file that the loaded family's document was last saved to; empty for one never saved.
        /// </summary>
        public static string GetPath(this Family family)
        {
            Document famDoc = family.Document.EditFamily(family);
            string path = famDoc.PathName;
            famDoc.Close(false);
            return path;
        }
    }
}
