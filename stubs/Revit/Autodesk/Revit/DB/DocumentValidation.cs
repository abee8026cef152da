// Stand-in for the host (Revit API): whether elements of a document may be changed.
namespace Autodesk.Revit.DB
{
    public static class DocumentValidation
    {
        /// <summary>An element the document holds can be deleted.</summary>
        public static bool CanDeleteElement(Document document, ElementId elementId) => document.GetElement(elementId) != null;
    }
}
