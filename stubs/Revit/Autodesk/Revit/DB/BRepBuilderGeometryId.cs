// Stand-in for the host (Revit API): the id of a face, loop or edge inside a BRepBuilder.
namespace Autodesk.Revit.DB
{
    public class BRepBuilderGeometryId
    {
        internal BRepBuilderGeometryId(int id)
        {
            Id = id;
        }

        internal int Id { get; }
    }
}
