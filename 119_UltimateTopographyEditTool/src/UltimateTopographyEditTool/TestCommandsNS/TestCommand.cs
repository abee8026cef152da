/*
 * Test command whose Execute hands the active document to kvq and always reports Succeeded.
 * CreateFlatLines turns a point loop into flattened, closed Line segments, using WithZ as its
 * helper.
 */
using System.Collections.Generic;

using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace UltimateTopographyEditTool.TestCommandsNS
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public partial class TestCommand : IExternalCommand
    {
        public TestCommand() { }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            kvq(commandData.Application.ActiveUIDocument.Document);
            return Result.Succeeded;
        }
        private (int startIndexOfLine, double paramOnLine, XYZ point) FindPointOnLines(XYZ point, IList<Line> lines)
        {
            return (0, 0, null);
        }
        private IList<Line> CreateFlatLines(IList<XYZ> points)
        {
            // 1/304.8 ≈ 0.00328, which is one millimetre given Revit lengths in feet. Pairs closer
            // than this in plan are skipped rather than passed to Line.CreateBound.
            var tolerance = 1 / 304.8;
            var result = new List<Line>();
            for (int i = 0; i < points.Count; i++)
            {
                XYZ pointone, pointtwo;
                var nextIndex = i == points.Count - 1 ? 0 : i + 1;
                // WithZ with default sets Z to 0, so the distance check and the lines use plan
                // positions only.
                pointone = WithZ(points[i], default);
                pointtwo = WithZ(points[nextIndex], default);
                if (pointone.DistanceTo(pointtwo) < tolerance)
                {
                    continue;
                }
                // Each line runs from the next point back to the current one, reversing the input
                // order. For example, A, B, C with B and C at the same XY give B→A and A→C only;
                // an empty or one-point list gives no lines.
                result.Add(Line.CreateBound(pointtwo, pointone));
            }
            return result;
        }
        private XYZ WithZ(XYZ source, double Z)
        {
            return new XYZ(source.X, source.Y, Z);
        }
    }
}
