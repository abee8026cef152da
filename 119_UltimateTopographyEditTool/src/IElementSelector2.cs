using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// The rectangle is given as two System.Drawing points.
/// </summary>
internal interface IElementSelector2
{
    System.Collections.Generic.IList<Autodesk.Revit.DB.Element> SelectInRectangle(Autodesk.Revit.DB.View view, System.ValueTuple<System.Drawing.Point, System.Drawing.Point> rectangle);
}
