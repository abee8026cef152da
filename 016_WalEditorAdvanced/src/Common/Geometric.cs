/*
 * Finds a vertical bound of a set of points, pushed outward by a margin.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using WalEditorAdvanced.Enums;
using System.Linq;

namespace WalEditorAdvanced.Common;

internal static class Geometric
{
    public static double GetExtremumHeight(List<XYZ> list1, List<XYZ> list2, TopBottom topBottom, double defaultHeight)
    {
        List<XYZ> list = new List<XYZ>();
        list.AddRange(list1);
        list.AddRange(list2);
        return GetExtremumHeight(list, topBottom, defaultHeight);
    }

    /// <summary>
    /// Top gives the maximum Z plus defaultHeight, and any other value gives the minimum Z minus
    /// it. For Z values 0 and 3 with a margin of 1, Top yields 4 and Bottom yields -1. An empty
    /// list makes Max or Min throw.
    /// </summary>
    public static double GetExtremumHeight(List<XYZ> listXYZ, TopBottom topBottom, double defaultHeight)
    {
        if (topBottom == TopBottom.Top)
        {
            return listXYZ.Max(z => z.Z) + defaultHeight;
        }
        else
        {
            return listXYZ.Min(z => z.Z) - defaultHeight;
        }
    }
}
