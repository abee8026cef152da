// Stand-in for the host (Revit API): a mathematical surface (the stand-in has ruled surfaces only).
namespace Autodesk.Revit.DB
{
    public abstract class Surface
    {
    }
}
