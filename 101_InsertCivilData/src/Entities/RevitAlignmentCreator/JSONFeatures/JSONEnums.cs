/*
 * Two enums for the JSON features: JsonGroupType names sixteen value groups, and JSONCurveType
 * names curve kinds, with Undefined last.
 */
using Autodesk.Revit.DB;
using System;

namespace InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures
{
    internal enum JsonGroupType
    {
        String,
        Bool,
        Float64,
        Enum,
        ParamRange,
        CurveGeometry,
        Point2D,
        Vector2D,
        Curves,
        AECAlignmentData,
        Alignment,
        HorizontalCurveGeometry,
        VerticalCurveGeometry,
        Spirals,
        GeneralTransform,
        /// <summary>
        /// Values are implicit and start at String = 0, so Point3D is 15. Adding a member at the
        /// end keeps the earlier numbers, while inserting one shifts every member after it.
        /// </summary>
        Point3D
    }

    internal enum JSONCurveType
    {
        Line,
        Arc,
        VerticalCurve, 
        /// <summary>
        /// Undefined is 3, and adding a kind before it changes that number.
        /// </summary>
        Undefined
    }
}
