using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ITopographyBinder
{
    void BindSlope(Element p0, SlopeSettings p1);
    SlopeSettings BindSlope(TopographySurface p0);
    /// <summary>
    /// The overload with no arguments returns an id.
    /// </summary>
    Guid BindSlope();
}
