// Stand-in for the host (Revit API): the posts of a railing type at its start, corners and end.
namespace Autodesk.Revit.DB.Architecture
{
    public class PostPattern
    {
        public BalusterInfo CornerPost { get; set; } = new BalusterInfo();

        public BalusterInfo EndPost { get; set; } = new BalusterInfo();

        public BalusterInfo StartPost { get; set; } = new BalusterInfo();
    }
}
