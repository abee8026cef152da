using Autodesk.Revit.ApplicationServices;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// Builds schedule documents by setting titles, processing type sets, batch-updating elements and
/// copying types. The application is set per run.
/// </summary>
internal sealed class ScheduleDocumentBuilder : IElementTypeCopier
{
    private readonly ITitleSetter _titleSetter;
    private readonly ITypeSetProcessor _typeSetProcessor;
    private readonly IElementBatchUpdater _batchUpdater;
    private readonly ITypeCopier _typeCopier;
    private Application _application;

    public ScheduleDocumentBuilder(ITitleSetter titleSetter, ITypeSetProcessor typeSetProcessor,
        IElementBatchUpdater batchUpdater, ITypeCopier typeCopier)
    {
        _titleSetter = titleSetter;
        _typeSetProcessor = typeSetProcessor;
        _batchUpdater = batchUpdater;
        _typeCopier = typeCopier;
    }
}
