/*
 * Holds the collaborators for finding schedules, all supplied through the constructor: an element
 * processor, schedule store, schedule processor and element finder (the interfaces that
 * CategoryIdMap, SchemaStorageProvider, TableSectionExporter and SchemaGuidProvider implement),
 * plus PlantScheduleSettings.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class ScheduleExporter : IScheduleFinder
{
    private readonly IElementProcessor _elementProcessor;
    private readonly IScheduleStore _scheduleStore;
    private readonly IScheduleProcessor _scheduleProcessor;
    private readonly IElementFinder _elementFinder;
    private readonly PlantScheduleSettings _settings;
    /// <summary>
    /// These two start null; the constructor does not assign them.
    /// </summary>
    private UIApplication _uiApp;
    private Document _doc;

    public ScheduleExporter(IElementProcessor elementProcessor, IScheduleStore scheduleStore,
        IScheduleProcessor scheduleProcessor, IElementFinder elementFinder, PlantScheduleSettings settings)
    {
        _elementProcessor = elementProcessor;
        _scheduleStore = scheduleStore;
        _scheduleProcessor = scheduleProcessor;
        _elementFinder = elementFinder;
        _settings = settings;
    }
}
