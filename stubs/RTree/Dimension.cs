// Stand-in for the RTree library: the extent of a box along one axis.
namespace RTree
{
    public struct Dimension
    {
        public float max;

        public float min;
    }
}
