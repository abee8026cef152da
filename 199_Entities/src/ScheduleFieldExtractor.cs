/*
 * Keeps the element processor, schedule store, element finder and schedule processor passed to its
 * constructor, the same four interfaces ScheduleExporter receives, but without the settings
 * object.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class ScheduleFieldExtractor : IMessagePresenter
{
    private readonly IElementProcessor _elementProcessor;
    private readonly IScheduleStore _scheduleStore;
    private readonly IElementFinder _elementFinder;
    private readonly IScheduleProcessor _scheduleProcessor;
    /// <summary>
    /// Document and UI application start null; the constructor does not receive them.
    /// </summary>
    private Document _doc;
    private UIApplication _uiApp;

    public ScheduleFieldExtractor(IElementProcessor elementProcessor, IScheduleStore scheduleStore,
        IElementFinder elementFinder, IScheduleProcessor scheduleProcessor)
    {
        _elementProcessor = elementProcessor;
        _scheduleStore = scheduleStore;
        _elementFinder = elementFinder;
        _scheduleProcessor = scheduleProcessor;
    }
}
