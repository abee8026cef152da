// Stand-in for geometry3Sharp (g3): three indices (a triangle's vertices).
namespace g3
{
    public struct Index3i
    {
        public int a;
        public int b;
        public int c;

        public Index3i(int a, int b, int c)
        {
            this.a = a;
            this.b = b;
            this.c = c;
        }

        public int[] array => new[] { a, b, c };

        public int this[int i] => i == 0 ? a : i == 1 ? b : c;
    }
}
