// Stand-in for the host (Revit API): a triangle of a polymesh, by vertex indices.
namespace Autodesk.Revit.DB
{
    public class PolymeshFacet
    {
        public PolymeshFacet(int v1, int v2, int v3)
        {
            V1 = v1;
            V2 = v2;
            V3 = v3;
        }

        public int V1 { get; }

        public int V2 { get; }

        public int V3 { get; }

        public System.Collections.Generic.IList<int> GetVertices() => new[] { V1, V2, V3 };
    }
}
