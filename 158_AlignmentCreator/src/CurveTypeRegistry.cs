/*
 * Turns a flat sequence of JSON curve elements into MultiJSONCurve objects. The elements are boxed
 * to object for TypeSequenceGrouper, then grouped against the line type set. Each resulting
 * sublist is cast back to JSONCurve and wrapped, keeping the grouper's order.
 */
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using System;
using System.Collections.Generic;
using System.Linq;

internal static class CurveTypeRegistry
{
    public static List<List<Type>> CurveTypeGroups = new List<List<Type>>
    {
        new List<Type> {typeof(JSONLine)},
        new List<Type> {typeof(JSONCircle)},
        new List<Type> {typeof(JSONSpiral), typeof(JSONCircle), typeof(JSONSpiral)},
    };
    public static List<Type> LineTypes = new List<Type> { typeof(JSONLine) };

    public static List<MultiJSONCurve> ToMultiJsonCurves(IEnumerable<JSONCurve> JSONElements)
    {
        var classes = new TypeSequenceGrouper(JSONElements.Select(x => (object)x).ToList());
        // Only LineTypes is passed to the grouper here; CurveTypeGroups is not read by this
        // method.
        var orderedComponentLists = classes.GroupByTypeSet(LineTypes);

        var converted = new List<MultiJSONCurve>();
        foreach (var subList in orderedComponentLists)
        {
            converted.Add(new MultiJSONCurve(subList.Select(x => (JSONCurve)x)));
        }
        return converted;
    }
}
