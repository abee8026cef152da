using Autodesk.Revit.DB;

/// <summary>
/// The region is a pair of System.Drawing screen points rather than model coordinates.
/// </summary>
internal interface IElementsInRegionFinder
{
    IList<Element> FindElementsInScreenRegion(View view, (System.Drawing.Point, System.Drawing.Point) region);
}
