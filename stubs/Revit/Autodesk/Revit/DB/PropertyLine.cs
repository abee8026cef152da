// Stand-in for the host (Revit API): a property line; its sketch lines are the elements that depend on it.
namespace Autodesk.Revit.DB
{
    public class PropertyLine : Element
    {
    }
}
