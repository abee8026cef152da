using Autodesk.Revit.DB;

namespace WalEditorAdvanced.WallWork
{
    /// <summary>
    /// How many free-form (void) elements the instance's family holds: an instance without them
    /// has nothing to cut.
    /// </summary>
    internal static class CountFFInInstance
    {
        public static int Get(FamilyInstance instance)
        {
            var family = instance?.Symbol?.Family;
            if (family == null) return 0;

            var familyDoc = instance.Document.EditFamily(family);
            var count = new FilteredElementCollector(familyDoc).OfClass(typeof(FreeFormElement)).GetElementCount();
            familyDoc.Close(false);
            return count;
        }
    }
}
