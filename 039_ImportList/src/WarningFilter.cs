/*
 * Handler for the application's FailuresProcessing event. It deletes all warnings first and then
 * goes through the remaining failure messages, comparing each definition GUID with fixed lists.
 * Listed sketch-loop failures are resolved, while listed site and sketch-accuracy failures make
 * the transaction roll back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal static class WarningFilter
{
    private static List<FailureDefinitionId> CanBeDeletedList = new()
    {
        // Точки не спроецированы на поверхность и не приближены к ней. --- Точку приближают
        BuiltInFailures.SiteFailures.PointNotInSurface,
        // Линия слишком близко к поверхности... --- UserContinues
        BuiltInFailures.InaccurateFailures.InaccurateSketchLine
    };

    private static List<FailureDefinitionId> NeedResolveList = new()
    {
        // Контуры отсутствуют в семействе. --- UserContinues
        BuiltInFailures.SketchFailures.NoLoops,
        // Контуры отсутствуют в [имя семейства]. --- UserContinues
        BuiltInFailures.SketchFailures.NoLoopsError,
        // Контуры отсутствуют. --- UserContinues
        BuiltInFailures.SketchFailures.NoLoopsPath3d
    };

    private static List<FailureDefinitionId> NoCanBeDeletedList = new()
    {
    };

    /// <summary>
    /// Метод использования.
    /// document.Application.FailuresProcessing += WarningFilter.OnFailuresProcessing;
    /// </summary>
    public static void OnFailuresProcessing(object sender, EventArgs eventArgs)
    {
        var fpeArgs = eventArgs as Autodesk.Revit.DB.Events.FailuresProcessingEventArgs;
        // The null-forgiving operator assumes the event args are FailuresProcessingEventArgs; any
        // other type leaves fpeArgs null.
        FailuresAccessor failuresAccessor = fpeArgs!.GetFailuresAccessor();

        failuresAccessor.DeleteAllWarnings();

        var failures = failuresAccessor.GetFailureMessages().ToList();
        foreach (var failure in failures)
        {
            var defId = failure.GetFailureDefinitionId().Guid;
            // Failures are matched by definition GUID, and the lists are checked in order, so the
            // first list that matches decides.
            if (NeedResolveList.Exists(item => item.Guid == defId))
            {
                failuresAccessor.ResolveFailure(failure);
                continue;
            }
            if (CanBeDeletedList.Exists(item => item.Guid == defId))
            {
                // Marks the whole transaction for rollback instead of removing this single
                // failure.
                fpeArgs.SetProcessingResult(FailureProcessingResult.ProceedWithRollBack);
                continue;
            }
            if (NoCanBeDeletedList.Exists(item => item.Guid == defId))
            {
                failuresAccessor.DeleteWarning(failure);
            }
        }
    }
}
