// Stand-in for the host (Revit API): a triangle primitive: three vertex indices.
namespace Autodesk.Revit.DB.DirectContext3D
{
    public class IndexTriangle : IndexPrimitive
    {
        public IndexTriangle(int index0, int index1, int index2)
        {
            Index0 = index0;
            Index1 = index1;
            Index2 = index2;
        }

        public static int GetSizeInShortInts() => 3;

        public int Index0 { get; set; }

        public int Index1 { get; set; }

        public int Index2 { get; set; }
    }
}
