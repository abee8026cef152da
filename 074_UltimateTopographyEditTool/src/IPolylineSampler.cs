using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Common.Compareres;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on MeshContourExtractor, its implementation.
/// </summary>
internal interface IPolylineSampler
{
    List<List<(XYZ, XYZ)>> SampleTopoPolylines(double elevation);
    void SampleTopoPolylines( TopographySurface topography);
}
