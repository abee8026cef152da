// Stand-in for the host (Revit API): a type of text notes (its font, size and style), held as an element type.
namespace Autodesk.Revit.DB
{
    public class TextNoteType : ElementType
    {
    }
}
