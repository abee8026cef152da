using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SelectedPointRemover : ICurveWriter
{
    public SelectedPointRemover()
    {
    }

    public void WriteProfilePoints(Autodesk.Revit.DB.Document doc, IList<IProfilePoint> lines)
    {
        // Only points that carry a data value get an annotation; a list with none of them, or an
        // empty list, writes nothing.
        var linesWithDataValues = lines.Where(l => l.DataValue != null).ToList();
        foreach (var line in linesWithDataValues)
        {
            line.CreateNewAnnotation();
        }
    }
}
