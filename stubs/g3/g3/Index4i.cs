// Stand-in for geometry3Sharp (g3): four indices (an edge: its two vertices and its one or two triangles, -1 for none).
namespace g3
{
    public struct Index4i
    {
        public int a;
        public int b;
        public int c;
        public int d;

        public Index4i(int a, int b, int c, int d)
        {
            this.a = a;
            this.b = b;
            this.c = c;
            this.d = d;
        }
    }
}
