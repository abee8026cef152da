using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

[Transaction(TransactionMode.Manual)]
internal sealed class SortNumbersCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        new List<int> { 4,8,3,9,2 }
            .OrderBy(j=>j,new PointIndexComparer())
            .ToList();
        // Always reports success; the sort has no effect on the document.
        return Result.Succeeded;
    }
}
