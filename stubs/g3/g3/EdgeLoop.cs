// Stand-in for geometry3Sharp (g3): a loop of mesh vertices.
namespace g3
{
    public class EdgeLoop
    {
        public int[] Vertices { get; set; }
    }
}
