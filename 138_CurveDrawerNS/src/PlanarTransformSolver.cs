/*
 * A SolverBase subclass with a nested PlaneTransform, which computes a Transform from a Plane in
 * its constructor and keeps it read-only.
 */
using Autodesk.Revit.DB;

internal sealed partial class PlanarTransformSolver : SolverBase
    {
        internal sealed partial class PlaneTransform
            {
                private readonly Transform _transform;

                public PlaneTransform(Plane plane)
                {
                    _transform = CreateTransform(plane);
                }
            }
    }
