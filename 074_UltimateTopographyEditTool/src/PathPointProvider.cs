/*
 * Returns the points of a point sequence that lie between two of its members, converted to XYZ. An
 * open sequence yields the inclusive slice between the two indexes. A sequence whose first and
 * last entries are the same object is treated as a loop. Both ways round the loop are walked and
 * measured, and the shorter or longer one is returned, as the extremum asks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class PathPointProvider : IEdgeSampler
{
    public IList<XYZ> SampleEdge(ITopoPoint startPointParam, ITopoPoint endPointParam, IList<ITopoPoint> listOfToConvertToXyzsParam, Extremum extremumParam)
    {
        // Both points are expected in the list, and IndexOf uses the first occurrence of each.
        int index1 = listOfToConvertToXyzsParam.IndexOf(startPointParam);
        int index2 = listOfToConvertToXyzsParam.IndexOf(endPointParam);

        if (!IsClosedPath(listOfToConvertToXyzsParam))
        {
            // Open paths always come back in list order. Example: start at 3 and end at 1 give
            // GetRange(1, 3), which is the points at 1, 2 and 3.
            return GetPointsInRange(listOfToConvertToXyzsParam, Math.Min(index1, index2), Math.Max(index1, index2));
        }

        var (firstLength, firstPath)   = MeasurePath(listOfToConvertToXyzsParam, index1, index2);
        var (secondLength, secondPath) = MeasurePath(listOfToConvertToXyzsParam, index2, index1);

        // When the two lengths are equal, both cases pick secondPath, which runs from the end
        // point back to the start point.
        var chosenPath = extremumParam switch
        {
            Extremum.Min => firstLength < secondLength ? firstPath : secondPath,
            Extremum.Max => firstLength > secondLength ? firstPath : secondPath,
            _ => throw new ArgumentOutOfRangeException(nameof(extremumParam), extremumParam, null)
        };

        return chosenPath;
    }

    private (double, IList<XYZ>) MeasurePath
    (
        IList<ITopoPoint> listOfToConvertToXyzsParam,
        int indexStartPointIndexParam,
        int endPointIndexParam
    )
    {
        var  totalLength = 0d;
        var  pointsBetween = new List<XYZ>();
        var  currentIndex = indexStartPointIndexParam;

        while (true)
        {
            if (currentIndex == endPointIndexParam)
            {
                break;
            }

            // The walk moves forward and wraps from the last index to 0. Example with 5 points,
            // start 3 and end 1: it visits 3, 4 and 0, then stops at 1, summing three segment
            // lengths and returning points 3, 4, 0 and 1.
            var nextIndex = currentIndex == listOfToConvertToXyzsParam.Count - 1
                ? 0
                : currentIndex + 1;

            totalLength += listOfToConvertToXyzsParam[currentIndex].GetConvertedToXyz()
                                   .DistanceTo(listOfToConvertToXyzsParam[nextIndex].GetConvertedToXyz());
            pointsBetween.Add(listOfToConvertToXyzsParam[currentIndex].GetConvertedToXyz());

            currentIndex = nextIndex;
        }

        pointsBetween.Add(listOfToConvertToXyzsParam[endPointIndexParam].GetConvertedToXyz());

        return (totalLength, pointsBetween);
    }

    private IList<XYZ> GetPointsInRange
    (
        IList<ITopoPoint> listOfToConvertToXyzsParam,
        int       startIndexParam,
        int       endIndexParam
    )
    {
        return listOfToConvertToXyzsParam
              .ToList()
              .GetRange(startIndexParam, endIndexParam - startIndexParam + 1)
              .Select(t => t.GetConvertedToXyz())
              .ToList();
    }

    private bool IsClosedPath(IList<ITopoPoint> listOfToConvertToXyzsParam)
    {
        return listOfToConvertToXyzsParam.Count > 1 && listOfToConvertToXyzsParam.First() == listOfToConvertToXyzsParam.Last();
    }
}
