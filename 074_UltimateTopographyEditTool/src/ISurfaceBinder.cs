using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on PadViewOverrideManager, its implementation.
/// </summary>
internal interface ISurfaceBinder
{
    void BindSurface(TopographySurface surface);
    void BindSurface(ElementId oldId, ElementId newId);
    void BindSurface();
}
