// Stand-in for geometry3Sharp (g3): a closed chain of mesh vertices (a boundary loop).
namespace g3
{
    public class EdgeLoop
    {
        public int[] Vertices;
    }
}
