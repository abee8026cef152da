// Stand-in for the host (Revit API): the definition (name) of a parameter.
namespace Autodesk.Revit.DB
{
    public abstract class Definition
    {
        public virtual string Name { get; protected set; }
    }
}
