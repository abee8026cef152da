// Stand-in for the host (Revit API): boolean operations on solids; this stand-in computes none and says so.

namespace Autodesk.Revit.DB
{
    public static class BooleanOperationsUtils
    {
        public static void ExecuteBooleanOperationModifyingOriginalSolid(Solid solid0, Solid solid1, BooleanOperationsType booleanType) =>
            throw new Autodesk.Revit.Exceptions.InvalidOperationException("The stand-in host computes no boolean operations on solids.");
    }
}
