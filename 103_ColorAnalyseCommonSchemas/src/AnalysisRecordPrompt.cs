/*
 * Asks the user, through a Revit task dialog with two command links, whether to analyse elevation
 * or slope, and builds an analysis record for the given source. Both branches fill the record the
 * same way from the source's GetName, GetUnit and GetOffset values and a fresh GUID, differing
 * only in AnalysType. The explicit IRecordLoader.LoadRecord forwards straight to
 * GetAnalysisRecord.
 */
using System;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using ColorAnalyseCommonSchemas.Misc;

// ReSharper disable once InconsistentNaming
internal sealed class AnalysisRecordPrompt : IRecordLoader
{
    public AnalysisRecord GetAnalysisRecord(AnalysisSource geometryFloor)
    {
        var taskDialog = new TaskDialog("Выбирите тип анализа");
        taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "Анализ высотной отметки");
        taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, "Анализ уклона");
        var @out = taskDialog.Show();
        switch (@out)
        {
            case TaskDialogResult.CommandLink1:
                return new AnalysisRecord
                {
                    AnalysType = AnalysType.Elevation,
                    ElementUniqueId =  geometryFloor.GetName(),
                    LinkInstanceUniqueId = geometryFloor.GetUnit(),
                    MainElementArea = geometryFloor.GetOffset(),
                    UniqueId = Guid.NewGuid().ToString()
                };
            case TaskDialogResult.CommandLink2:
                return new AnalysisRecord
                {
                    AnalysType = AnalysType.Slope,
                    ElementUniqueId =  geometryFloor.GetName(),
                    LinkInstanceUniqueId = geometryFloor.GetUnit(),
                    MainElementArea = geometryFloor.GetOffset(),
                    UniqueId = Guid.NewGuid().ToString()
                };

        }

        // Reached when the dialog closes without either command link being picked, so callers get
        // the type's default value instead of a filled record.
        return default;
    }

    AnalysisRecord IRecordLoader.LoadRecord(AnalysisSource source) => GetAnalysisRecord(source);
}
