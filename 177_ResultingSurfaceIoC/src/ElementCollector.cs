using System.Collections.Generic;
using Point = System.Drawing.Point;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Finds the elements of a view that a rectangle drawn on the screen covers.
/// </summary>
internal interface ElementCollector
{
    IList<Element> FromUidocumentView(View view, (Point, Point) screenCorners);
}
