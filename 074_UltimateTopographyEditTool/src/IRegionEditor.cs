using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.BoundingBoxExtensionsNS;
using UltimateTopographyEditTool.Common.Compareres;
using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on ShapeEditPreview, its implementation.
/// </summary>
internal interface IRegionEditor
{
}
