// Stand-in for the host (Revit API): the surface of a face that a BRepBuilder adds.
namespace Autodesk.Revit.DB
{
    public class BRepBuilderSurfaceGeometry
    {
        private BRepBuilderSurfaceGeometry(RuledSurface surface)
        {
            Surface = surface;
        }

        public static BRepBuilderSurfaceGeometry Create(Surface surface, object surfaceEnvelope) => new BRepBuilderSurfaceGeometry((RuledSurface)surface);

        internal RuledSurface Surface { get; }
    }
}
