using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on ShaftAffectedElementsUpdater, its implementation.
/// </summary>
internal interface IElementIdProvider3
{
    IList<ElementId> GetElementIds();
}
