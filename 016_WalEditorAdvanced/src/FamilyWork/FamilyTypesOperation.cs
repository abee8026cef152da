using System.Linq;
using Autodesk.Revit.DB;

using static WalEditorAdvanced.Translate.Keys;

namespace WalEditorAdvanced.FamilyWork
{
    /// <summary>
    /// Replaces the types that an earlier run made for one wall side: they are first marked with the
    /// old-type prefix, which frees their names for the new types, and deleted once those are made.
    /// Both run inside the caller's transaction on the family document.
    /// </summary>
    internal static class FamilyTypesOperation
    {
        /// <summary>
        /// Deletes every type whose name starts with prefix.
        /// </summary>
        public static void DeleteFamilyTypes(Document famDoc, string prefix)
        {
            FamilyManager mng = famDoc.FamilyManager;
            foreach (FamilyType type in mng.Types.Where(t => t.Name.StartsWith(prefix)).ToList())
            {
                mng.CurrentType = type;
                mng.DeleteCurrentType();
            }
        }

        /// <summary>
        /// Puts the old-type prefix before the name of every type whose name starts with name; the
        /// current type stays current.
        /// </summary>
        public static void RenamefamilyTypes(Document famDoc, string name)
        {
            FamilyManager mng = famDoc.FamilyManager;
            FamilyType current = mng.CurrentType;
            foreach (FamilyType type in mng.Types.Where(t => t.Name.StartsWith(name)).ToList())
            {
                mng.CurrentType = type;
                mng.RenameCurrentType(T(1581564817) + type.Name);
            }
            mng.CurrentType = current;
        }
    }
}
