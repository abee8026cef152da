// Stand-in for the host (Revit API): the common base of text elements (text notes).
namespace Autodesk.Revit.DB
{
    public class TextElement : Element
    {
    }
}
