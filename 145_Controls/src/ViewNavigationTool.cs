/*
 * Holds what a view navigation run draws on: events, segment editing, the element cache, a feature
 * initializer, the tool host, a view navigator, a scale setter and a visibility controller. All
 * eight are injected through the constructor and stored read-only. The document, the UI
 * application and a curve list are mutable working state.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ViewNavigationTool : IAppRunner
{
    readonly EventService eventService;
    readonly ISegmentEditor segmentEditor;
    readonly ElementCache elementCache;
    readonly IFeatureInitializer featureInitializer;
    readonly IToolHost toolHost;
    readonly UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS.IViewNavigator viewNavigator;
    readonly IScaleSetter scaleSetter;
    readonly IVisibilityController visibilityController;
    /// <summary>
    /// Not assigned by the constructor; the document, the UI application and the curve list all
    /// start null.
    /// </summary>
    Document document;
    UIApplication uiApplication;
    IList<Curve> curves;

    /// <summary>
    /// Only stores the eight references; none is checked for null or called here.
    /// </summary>
    public ViewNavigationTool(EventService events, ISegmentEditor editor, ElementCache cache, IFeatureInitializer initializer, IToolHost host, UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS.IViewNavigator navigator, IScaleSetter setter, IVisibilityController controller) : base()
    {
        eventService = events;
        segmentEditor = editor;
        elementCache = cache;
        featureInitializer = initializer;
        toolHost = host;
        viewNavigator = navigator;
        scaleSetter = setter;
        visibilityController = controller;
    }
}
