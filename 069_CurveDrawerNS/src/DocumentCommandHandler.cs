/*
 * Reference processor built from a settings store, curve sources and stores and navigation
 * commands, all injected once through the constructor.
 */
using DB = Autodesk.Revit.DB;
using UI = Autodesk.Revit.UI;

internal sealed class DocumentCommandHandler : IReferenceProcessor
{
    private readonly CurveSettingsStore curveSettingsStore;
    private readonly EnvCurveSource envCurveSource;
    private readonly CurveProvider curveProvider;
    private readonly CurveStore curveStore;
    private readonly NavigationCommands navigationCommands;
    private readonly ICurveElementStore curveElementStore;
    /// <summary>
    /// Not set by the constructor, so both active document fields are null until assigned.
    /// </summary>
    private UI.UIDocument activeUIDocument;
    private DB.Document activeDocument;

    /// <summary>
    /// Stores each dependency as given; no argument is checked for null.
    /// </summary>
    public DocumentCommandHandler(CurveSettingsStore curveSettingsStore, EnvCurveSource envCurveSource, CurveProvider curveProvider, CurveStore curveStore, NavigationCommands navigationCommands, ICurveElementStore curveElementStore)
    {
        this.curveSettingsStore = curveSettingsStore;
        this.envCurveSource = envCurveSource;
        this.curveProvider = curveProvider;
        this.curveStore = curveStore;
        this.navigationCommands = navigationCommands;
        this.curveElementStore = curveElementStore;
    }
}
