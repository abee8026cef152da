using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// The area is a pair of screen points, not model coordinates.
/// </summary>
internal interface IElementSelector
{
	IList<Element> SelectElementsInArea(View view, (System.Drawing.Point, System.Drawing.Point) area);
}
