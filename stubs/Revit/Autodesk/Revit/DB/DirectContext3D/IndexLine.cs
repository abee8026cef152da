// Stand-in for the host (Revit API): a line primitive: two vertex indices.
namespace Autodesk.Revit.DB.DirectContext3D
{
    public class IndexLine : IndexPrimitive
    {
        public IndexLine(int index0, int index1)
        {
            Index0 = index0;
            Index1 = index1;
        }

        public static int GetSizeInShortInts() => 2;

        public int Index0 { get; set; }

        public int Index1 { get; set; }
    }
}
