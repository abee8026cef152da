// Stand-in for the host (Revit API): the resolution that deletes the failing elements.
namespace Autodesk.Revit.DB
{
    public class DeleteElements : FailureResolution
    {
        public static DeleteElements Create(Document document, System.Collections.Generic.ICollection<ElementId> ids) => new DeleteElements();
    }
}
