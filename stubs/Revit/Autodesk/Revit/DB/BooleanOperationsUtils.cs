// Stand-in for the host (Revit API): the host's solid booleans, computed for solids made of vertical prisms; other solids fail as the host does on geometry it cannot combine.
namespace Autodesk.Revit.DB
{
    public static class BooleanOperationsUtils
    {
        public static Solid CutWithHalfSpace(Solid solid, Plane plane)
        {
            if (solid.Prisms == null || System.Math.Abs(System.Math.Abs(plane.Normal.Z) - 1) > 1e-9)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The stand-in cuts only prism solids by horizontal planes.");
            return PrismCells.ToSolid(solid.Prisms.HalfSpace(plane.Origin.Z, plane.Normal.Z > 0));
        }

        public static Solid ExecuteBooleanOperation(Solid solid0, Solid solid1, BooleanOperationsType booleanType)
        {
            if (solid0?.Prisms == null || solid1?.Prisms == null)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The stand-in combines only prism solids.");
            return PrismCells.Boolean(solid0, solid1, booleanType);
        }

        /// <summary>The result of the boolean takes the place of the first solid's faces.</summary>
        public static void ExecuteBooleanOperationModifyingOriginalSolid(Solid solid0, Solid solid1, BooleanOperationsType booleanType)
        {
            var result = ExecuteBooleanOperation(solid0, solid1, booleanType);
            solid0.Faces.Clear();
            solid0.Faces.AddRange(result.Faces);
            solid0.Prisms = result.Prisms;
        }
    }
}
