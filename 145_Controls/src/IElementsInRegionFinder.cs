using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// The region is a pair of System.Drawing screen points rather than model coordinates.
/// </summary>
internal interface IElementsInRegionFinder
{
    IList<Element> FindElementsInScreenRegion(View view, (System.Drawing.Point, System.Drawing.Point) region);
}
