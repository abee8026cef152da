// Stand-in for the host (Revit API): a node that an export hands its context (the stand-in export hands none of this kind).
namespace Autodesk.Revit.DB
{
    public class MaterialNode
    {
    }
}
