using System.Linq;
using Autodesk.Revit.DB;

namespace WalEditorAdvanced.FamilyWork
{
    /// <summary>
    /// Removes the free forms (the cutting voids) of a family document.
    /// </summary>
    internal static class FFFamilyCleaner
    {
        public static void DeleteAllFF(Document doc)
        {
            var ids = new FilteredElementCollector(doc).OfClass(typeof(FreeFormElement)).ToElementIds().ToList();
            if (ids.Count == 0)
                return;
            using var transaction = new Transaction(doc, nameof(DeleteAllFF));
            transaction.Start();
            doc.Delete(ids);
            transaction.Commit();
        }
    }
}
