/*
 * A single step that turns a ReferenceGeometry from the main selection provider into a list of XYZ
 * points.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SketchTessellationPointElevatorNS
{
    internal interface ISketchTessellationPointElevator
    {
        IList<XYZ> GetPoints(ReferenceGeometry referenceGeometry);
    }
}
