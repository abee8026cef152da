/*
 * Exposed as an IHighlightManager and constructed with fourteen collaborators, each stored in a
 * readonly field. These cover segment editing, document updates, selection filters, plane
 * processing, highlighting, settings, scale, events, an element cache, text resolution,
 * visibility, view navigation, sketch editing and application lifecycle. Its mutable state is the
 * Revit document, the UI document, the UI application, a drag start point and a list of panel
 * states. The constructor sets none of these, so all five are null right after construction.
 */
#region Header
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.ComplexLineSelectorNS;
using UltimateTopographyEditTool.Entities.SketchingNS.SketchNS;
using WF = System.Windows.Forms;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ModelLinesEditorNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.ExternalDependencies.GeomUtils.RevitGeomUtils;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsManagerNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.EditTypePostMasterNS;
using UltimateTopographyEditTool.Common.RevitApiSingleInstanceNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.JustSettingsNS;
using РасчётныеКонстанты = UltimateTopographyEditTool.Common.CalculationConstants.VelnozaNomographyConstants;
using UltimateTopographyEditTool.Entities.DrawingNS.ReactiveVerticesManagerNS;
using Common.StringNameConstants;
using Autodesk.Revit.ApplicationServices;
using UltimateTopographyEditTool.Entities.CommonToolsNS.BsplineAnalyserNS;
using UltimateTopographyEditTool.Entities.DrawingModesNS;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Logging;
using UltimateTopographyEditTool.Common.InterTypesCommunicationNS;
using UltimateTopographyEditTool.Entities.SketchingNS.SketchLedNS;
using UltimateTopographyEditTool.Entities.DrawingNS.TopoSurfaceCreatorNS;
using Common.MathNS.Geometry;
using Common.MathNS.Geometry.BaseGeom;
using UltimateTopographyEditTool.Common.RevitApiSingleInstanceNS;
using UltimateTopographyEditTool.Entities.DrawingNS.DrawingPointsEventsManagerNS;
using UltimateTopographyEditTool.Entities.DrawingNS.RevitCurveDrawerNS;
using UltimateTopographyEditTool.Entities.DrawingModesNS.TwoShapeInPlanPolyconicArcDrawingNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
#endregion

/// <summary>
/// The constructor only stores references, with no side effects. The order of the assignments
/// therefore does not matter.
/// </summary>
internal sealed class TopoSketchTool : IHighlightManager
{
    private readonly ISegmentEditor segmentEditor;
    private readonly IDocumentUpdater documentUpdater;
    private readonly ISelectionFilterFactory selectionFilterFactory;
    private readonly IPlaneProcessor planeProcessor;
    private readonly IElementHighlighter elementHighlighter;
    private readonly ISettingsValues settingsValues;
    private readonly IScaleSetter scaleSetter;
    private readonly EventService eventService;
    private readonly ElementCache elementCache;
    private readonly ITextResolver textResolver;
    private readonly IVisibilityController visibilityController;
    /// <summary>
    /// The fully qualified name pins this field to the Entities ViewNavigatorNS namespace, even
    /// though another ViewNavigatorNS namespace is also imported above.
    /// </summary>
    private readonly UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS.IViewNavigator viewNavigator;
    private readonly ISketchEditor sketchEditor;
    private readonly IAppLifecycle appLifecycle;
    /// <summary>
    /// Fully qualified, which pins this to the Revit DB Document type.
    /// </summary>
    private Autodesk.Revit.DB.Document Doc;
    private UIDocument UIDoc;
    /// <summary>
    /// Starting point of a drag. It is null until a drag point is stored.
    /// </summary>
    private XYZ dragingStartPoint;
    /// <summary>
    /// Panel states, held as the IPanelState interface. The list is null until assigned.
    /// </summary>
    private IList<IPanelState> panelStates;
    /// <summary>
    /// Kept together with Doc and UIDoc. The constructor sets none of the three.
    /// </summary>
    private UIApplication uiApp;

    /// <summary>
    /// No null checks are made, so a missing collaborator shows up only when it is first used.
    /// </summary>
    public TopoSketchTool(ISegmentEditor segmentEditor, IDocumentUpdater documentUpdater, ISelectionFilterFactory selectionFilterFactory,
        IPlaneProcessor planeProcessor, IElementHighlighter elementHighlighter, ISettingsValues settingsValues, IScaleSetter scaleSetter,
        EventService eventService, ElementCache elementCache, ITextResolver textResolver, IVisibilityController visibilityController,
        UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS.IViewNavigator viewNavigator, ISketchEditor sketchEditor, IAppLifecycle appLifecycle)
    {
        this.segmentEditor = segmentEditor;
        this.documentUpdater = documentUpdater;
        this.selectionFilterFactory = selectionFilterFactory;
        this.planeProcessor = planeProcessor;
        this.elementHighlighter = elementHighlighter;
        this.settingsValues = settingsValues;
        this.scaleSetter = scaleSetter;
        this.eventService = eventService;
        this.elementCache = elementCache;
        this.textResolver = textResolver;
        this.visibilityController = visibilityController;
        this.viewNavigator = viewNavigator;
        this.sketchEditor = sketchEditor;
        this.appLifecycle = appLifecycle;
    }
}
