// Stand-in for the host (Revit API): how finely a solid is triangulated.
namespace Autodesk.Revit.DB
{
    public class SolidOrShellTessellationControls
    {
        public double Accuracy { get; set; } = 0.01;
    }
}
