/*
 * Sketch tool implementing IReferenceSink that gathers selection, pointer input, point conversion,
 * stage control, preview rendering, navigation and localization services around one Revit
 * document. The origin point and the list of pasted element ids are the only fields that can
 * change after construction.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Threading;

using DB = Autodesk.Revit.DB;
using UI = Autodesk.Revit.UI;
using Selection = Autodesk.Revit.UI.Selection;

using CurveDrawerNS.Entities.Common.ViewNavigatorNS;

internal sealed class CurveSketchTool : IReferenceSink
{
    private readonly CurveSettingsStore curveSettingsStore;
    private readonly Selection.Selection selection;
    private readonly DB.Document revitDocument;
    /// <summary>
    /// Readonly, so this choice is fixed for the instance's lifetime.
    /// </summary>
    private readonly bool isBasedOnOriginPoint;
    private readonly UI.UIApplication uiApplication;
    private readonly CurveProvider2 curveProvider2;
    private DB.XYZ originPoint;
    private readonly CurveStore curveStore;
    private readonly CurveProvider curveProvider;
    private readonly IAppSettingsService appSettingsService;
    private readonly IPointConverter pointConverter;
    private readonly IPointerInput pointerInput;
    private readonly ICurveSettings curveSettings;
    private readonly IStageController stageController;
    private readonly IViewNavigator viewNavigator;
    private readonly IPreviewRenderer previewRenderer;
    /// <summary>
    /// Null until a list is assigned.
    /// </summary>
    private IList<DB.ElementId> completeCurveElementsToPastedIds;
    private readonly NavigationCommands navigationCommands;
    private readonly ICurveElementStore curveElementStore;
    private readonly IElementPlacer elementPlacer;
    private readonly ILocalizer localizer;
}
