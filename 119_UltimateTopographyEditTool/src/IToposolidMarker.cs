using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on ToposolidUpdater2, its implementation.
/// </summary>
internal interface IToposolidMarker
{
    void MarkToposolid(Toposolid toposolid, TopographyBuilder builder);
}
