using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using System.Collections.Generic;
using System.Linq;
using System;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Builds the triangles of a topography element.
/// </summary>
internal interface ISurfaceRunner
{
    SelectionResult GetSurfaceContext(UIApplication uiapp);
}
