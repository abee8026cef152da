// Stand-in for CGALDotNet (not served by NuGet): mesh booleans; the mesh kernel is not rebuilt, so each operation reports failure with no result.
using CGALDotNet.Polyhedra;

namespace CGALDotNet.Processing
{
    public class MeshProcessingBoolean<K>
    {
        public bool Difference(Polyhedron3<K> mesh0, Polyhedron3<K> mesh1, out Polyhedron3<K> result)
        {
            result = null;
            return false;
        }

        public bool Intersection(Polyhedron3<K> mesh0, Polyhedron3<K> mesh1, out Polyhedron3<K> result)
        {
            result = null;
            return false;
        }

        public bool Union(Polyhedron3<K> mesh0, Polyhedron3<K> mesh1, out Polyhedron3<K> result)
        {
            result = null;
            return false;
        }
    }
}
