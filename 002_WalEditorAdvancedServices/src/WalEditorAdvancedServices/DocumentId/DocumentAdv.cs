/*
 * Turns a Revit document into a string key; Id is the only member reachable through IDocumentAdv,
 * so it is the key every caller in this library gets.
 */
using Autodesk.Revit.DB;

namespace WalEditorAdvancedServices.DocumentId
{
    class DocumentAdv : IDocumentAdv
    {
        public string Id(Document doc)
        {
            // The key is the document object's hash code as text, so two documents map to the same
            // key whenever their hash codes match.
            return doc.GetHashCode().ToString() ;
        }
        public string IdNOTUSE(Document doc)
        {
            return doc.Title + doc.PathName;
        }
        public string IdNOTUSENotWorkingFORNEWLYPROJECT(Document doc)
        {
            return doc.ProjectInformation.UniqueId;
        }
    }
}
