// Stand-in for the host (Revit API): the host's solid booleans; the stand-in has no solid kernel, so each call fails as the host does on geometry it cannot combine.
namespace Autodesk.Revit.DB
{
    public static class BooleanOperationsUtils
    {
        public static Solid CutWithHalfSpace(Solid solid, Plane plane) =>
            throw new Autodesk.Revit.Exceptions.InvalidOperationException("The stand-in has no solid kernel.");
        public static Solid ExecuteBooleanOperation(Solid solid0, Solid solid1, BooleanOperationsType booleanType) =>
            throw new Autodesk.Revit.Exceptions.InvalidOperationException("The stand-in has no solid kernel.");
    }
}
