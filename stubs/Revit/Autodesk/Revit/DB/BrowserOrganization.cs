// Stand-in for the host (Revit API): how the project browser sorts views into folders; the document's is the plain list, with no folders.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class BrowserOrganization : Element
    {
        public static BrowserOrganization GetCurrentBrowserOrganizationForViews(Document document) => new BrowserOrganization { Document = document };

        /// <summary>The folders that hold the element, outermost first: none, as the plain list has no folders.</summary>
        public IList<FolderItemInfo> GetFolderItems(ElementId elementId) => new List<FolderItemInfo>();
    }
}
