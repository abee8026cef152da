/*
 * Pairs a Revit mesh triangle with an integer id so triangles can be told apart and referred to by
 * number.
 */
using Autodesk.Revit.DB;

namespace FilledRegionMy.Entities
{
    public class MeshTriangleCustom
    {
        public MeshTriangle MeshTriangle = null;
        public int Id = 0;
        public MeshTriangleCustom(MeshTriangle meshTriangle, int id)
        {
            MeshTriangle = meshTriangle;
            Id = id;
        }
    }
}
