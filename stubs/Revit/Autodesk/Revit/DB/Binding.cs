// Stand-in for the host (Revit API): how a parameter definition is bound to categories.
namespace Autodesk.Revit.DB
{
    public abstract class Binding
    {
    }
}
