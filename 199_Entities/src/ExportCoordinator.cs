using Autodesk.Revit.DB;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// Holds the document and UI application used for an export run, plus the injected processor and
/// precondition.
/// </summary>
internal sealed class ExportCoordinator : IStartupHandler
{
    #region Fields

    private readonly IElementProcessor _configuration;
    private readonly IRunPrecondition _keynoteConverter;

    private Document _doc;
    private Autodesk.Revit.UI.UIApplication _uiApp;
    #endregion

    public ExportCoordinator(IElementProcessor configuration, IRunPrecondition keynoteConverter)
    {
        _configuration = configuration;
        _keynoteConverter = keynoteConverter;

    }
}
