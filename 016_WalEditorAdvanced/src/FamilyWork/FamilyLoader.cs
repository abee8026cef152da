using Autodesk.Revit.DB;

namespace WalEditorAdvanced.FamilyWork
{
    /// <summary>
    /// Loads a family document into a project (or into another family document).
    /// </summary>
    internal static class FamilyLoader
    {
        /// <summary>
        /// First load: a family of the same name already in the target is kept as it is. A non-empty
        /// name renames the loaded family.
        /// </summary>
        public static Family Load(Document doc, Document familyDoc, string name)
        {
            Family family = familyDoc.LoadFamily(doc);
            if (!string.IsNullOrEmpty(name))
                family.Name = name;
            return family;
        }

        /// <summary>
        /// Loads again over the family of the same name, overwriting its types and values.
        /// </summary>
        public static Family ReLoad(Document doc, Document familyDoc) =>
            familyDoc.LoadFamily(doc, new SilentFamilyLoadOptions());
    }
}
