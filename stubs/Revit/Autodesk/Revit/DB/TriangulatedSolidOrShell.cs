// Stand-in for the host (Revit API): a triangulated solid of one shell.
namespace Autodesk.Revit.DB
{
    public class TriangulatedSolidOrShell
    {
        private readonly TriangulatedShellComponent _shell;
        public TriangulatedSolidOrShell(Solid solid)
        {
            _shell = new TriangulatedShellComponent(solid);
        }
        public TriangulatedShellComponent GetShellComponent(int index) => _shell;
        public int ShellComponentCount => 1;
    }
}
