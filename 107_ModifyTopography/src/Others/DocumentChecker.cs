/*
 * Decides whether a document is the one stored in GlobalSettings.Document. Both Validator
 * overloads return false when either document is missing or no longer valid, and otherwise defer
 * to CompareDocuments, which compares by path, then by title, then by an IFC building GUID.
 */
using ModifyTopography.Common.Settings;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ModifyTopography.Others
{
    internal static class DocumentChecker
    {
        public static bool Validator(UIApplication uiapp)
        {
            if (uiapp.ActiveUIDocument?.Document?.IsValidObject != true) return false;
            if (GlobalSettings.Document?.IsValidObject != true) return false;
            var docIsSame = CompareDocuments(GlobalSettings.Document, uiapp.ActiveUIDocument.Document);
            if (!docIsSame) return false;
            return true;
        }

        public static bool Validator(Document currentDocument)
        {
            if (currentDocument?.IsValidObject != true) return false;
            if (GlobalSettings.Document?.IsValidObject != true) return false;
            var docIsSame = CompareDocuments(GlobalSettings.Document, currentDocument);
            if (!docIsSame) return false;
            return true;
        }

        public static bool CompareDocuments(Document document1, Document document2)
        {
            // Paths are compared ignoring case, and only when both are non-blank; two documents
            // that both have paths are never compared by title.
            if (!string.IsNullOrWhiteSpace(document1.PathName) && !string.IsNullOrWhiteSpace(document2.PathName))
                return document1.PathName.ToLower().Equals(document2.PathName.ToLower());

            // Reached when either path is blank, for example an unsaved document; titles then
            // decide, ignoring case.
            if (!string.IsNullOrWhiteSpace(document1.Title) && !string.IsNullOrWhiteSpace(document2.Title))
                return document1.Title.ToLower().Equals(document2.Title.ToLower());

            // Last resort when a title is blank: each document gets a project-level GUID from
            // ExporterIFCUtils, and the two must match ignoring case.
            var guid1 = Autodesk.Revit.DB.IFC.ExporterIFCUtils.CreateProjectLevelGUID(document1, Autodesk.Revit.DB.IFC.IFCProjectLevelGUIDType.Building).ToLower();
            var guid2 = Autodesk.Revit.DB.IFC.ExporterIFCUtils.CreateProjectLevelGUID(document2, Autodesk.Revit.DB.IFC.IFCProjectLevelGUIDType.Building).ToLower();
            if (!guid1.Equals(guid2)) return false;

            return true;
        }
    }
}
