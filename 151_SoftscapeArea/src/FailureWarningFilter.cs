/*
 * Handles Revit's FailuresProcessing event by deleting four kinds of message: floor overlaps,
 * toposolid and floor overlaps, floor slope over the threshold, and inaccurate sketch lines. Every
 * other failure message is left for Revit to handle.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

internal static class FailureWarningFilter
{
    public static void ProcessFailures(object sender, FailuresProcessingEventArgs args)
    {
        var failuresAccessor = args.GetFailuresAccessor();

        var failList = new List<FailureMessageAccessor>();
        failList.AddRange(failuresAccessor.GetFailureMessages());
        foreach (var failure in failList)
        {
            // Filters
            if (failure.GetFailureDefinitionId() == BuiltInFailures.OverlapFailures.FloorsOverlap
                || failure.GetFailureDefinitionId() == BuiltInFailures.OverlapFailures.ToposolidFloorOverlap
                || failure.GetFailureDefinitionId() == BuiltInFailures.FloorFailures.FloorSlopeExceedsThreshold
                || failure.GetFailureDefinitionId() == BuiltInFailures.InaccurateFailures.InaccurateSketchLine)
            {
                // A deleted message is not shown to the user when the transaction finishes.
                failuresAccessor.DeleteWarning(failure);
                continue;
            }
        }
    }
}
