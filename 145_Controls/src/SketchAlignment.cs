/*
 * Describes how a location lines up with a list of sketch curve items. It records the segment of
 * the first item in sorted order, the item closest to the location, and the distance from that
 * item's location to the point.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class SketchAlignment
{
    readonly XYZ point;
    readonly IList<CurveItem> items;
    SegmentItem segment;
    SketchCurve firstCurve;
    SketchCurve secondCurve;
    XYZ firstPoint;
    XYZ secondPoint;
    readonly double distance;
    CurveItem closestItem;
    readonly bool isValid;

    public SketchAlignment(IList<CurveItem> curveItems, XYZ location)
    {
        // With fewer than two items the constructor stops here and every field keeps its default,
        // so IsValid is false, point and items are null and distance is 0.
        if (curveItems.Count < 2)
        {
            return;
        }
        point = location;
        items = curveItems;
        // When GetSortedItems yields nothing, FirstOrDefault with ?. passes null to SetSegment.
        SetSegment(GetSortedItems().FirstOrDefault()?.GetSegment());
        closestItem = FindClosest(curveItems, location);
        distance = closestItem.GetLocation().DistanceTo(location);
        // Set last, so a true IsValid means the segment, closest item and distance were all
        // computed.
        isValid = true;
    }

    public bool IsValid
        => isValid;
}
