using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on SelectedTopographySurfaceResolver, its implementation.
/// </summary>
internal interface ISurfaceFactory
{
    TopographySurface CreateSurface(UIApplication i);
}
