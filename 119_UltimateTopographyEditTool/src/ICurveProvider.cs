using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RTree;
using UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on TopoCreaseCurveProvider, its implementation.
/// </summary>
internal interface ICurveProvider
{
    IList<Curve> GetCurves(Document doc, ElementId elemId);
}
