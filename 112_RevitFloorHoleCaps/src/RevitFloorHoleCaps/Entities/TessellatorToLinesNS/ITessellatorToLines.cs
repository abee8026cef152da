using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.TessellatorToLinesNS
{
    /// <summary>
    /// Turns a loop into straight lines.
    /// </summary>
    public interface ITessellatorToLines
    {
        CurveLoop Tessellate(CurveLoop curveLop);
    }
}
