/*
 * Gathers the dependencies for applying a schedule mode through constructor injection: the
 * IStartupHandler that ExportCoordinator implements, the IElementProcessor of CategoryIdMap and
 * the IScheduleProcessor of TableSectionExporter, alongside translation, action-running and
 * formatting services, LayoutOptions and PlantScheduleSettings.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class ScheduleFieldBuilder : IScheduleModeApplier
{
    private readonly ITextTranslator _translator;
    private readonly IElementProcessor _elementProcessor;
    private readonly IStartupHandler _startupHandler;
    private readonly IScheduleActionRunner _actionRunner;
    private readonly IScheduleFormatter _formatter;
    private readonly IScheduleProcessor _scheduleProcessor;
    private readonly LayoutOptions _layoutOptions;
    private readonly PlantScheduleSettings _settings;
    /// <summary>
    /// The Revit UI application, UI document and document are not constructor arguments, so they
    /// stay null until assigned after construction.
    /// </summary>
    private UIApplication _uiApp;
    private UIDocument _uiDoc;
    private Document _doc;

    public ScheduleFieldBuilder(ITextTranslator translator, IElementProcessor elementProcessor,
        IStartupHandler startupHandler, IScheduleActionRunner actionRunner, IScheduleFormatter formatter,
        IScheduleProcessor scheduleProcessor, LayoutOptions layoutOptions, PlantScheduleSettings settings)
    {
        _translator = translator;
        _elementProcessor = elementProcessor;
        _startupHandler = startupHandler;
        _actionRunner = actionRunner;
        _formatter = formatter;
        _scheduleProcessor = scheduleProcessor;
        _layoutOptions = layoutOptions;
        _settings = settings;
    }
}
