// Stand-in for the host (Revit API): a point primitive: one vertex index.
namespace Autodesk.Revit.DB.DirectContext3D
{
    public class IndexPoint : IndexPrimitive
    {
        public IndexPoint(int index)
        {
            Index = index;
        }

        public static int GetSizeInShortInts() => 1;

        public int Index { get; set; }
    }
}
