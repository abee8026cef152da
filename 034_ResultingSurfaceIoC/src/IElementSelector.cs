namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// The area is a pair of screen points, not model coordinates.
/// </summary>
internal interface IElementSelector
{
	IList<Element> SelectElementsInArea(View view, (System.Drawing.Point, System.Drawing.Point) area);
}
