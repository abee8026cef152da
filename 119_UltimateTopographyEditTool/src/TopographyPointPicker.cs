/*
 * Lets the user pick two points on a topography's boundary and returns the points that come from
 * splitting that boundary between them. GetPoints stores the application, document and topography
 * in fields. It then turns each boundary loop's curves into a list of matching profile points and
 * runs two filtered picks: first any point, then a point checked against the loop that holds the
 * first. When a step finds nothing, the method returns an empty list, and it cancels the first
 * point if that point was already activated. The slab shape editor obtained at the start is
 * disposed on every exit when it is not null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyPointPicker : IPointProvider
{
    private readonly ISegmentManager segmentManager;
    private readonly ISelectionFilterFactory selectionFilterFactory;
    private readonly ICurveSplitter2 curveSplitter;
    private readonly IToolContext toolContext;
    private readonly ISurfaceEditor surfaceEditor;
    private readonly IViewUpdater viewUpdater;
    private readonly ILocalizer localizer;
    private readonly IInitializer2 initializer;
    private readonly IProfileEditor profileEditor;
    /// <summary>
    /// These four fields are set only by SetContext and are read by the pick and lookup helpers, so
    /// SetContext must run before any of those helpers.
    /// </summary>
    private ITopographyElement topography;
    private UIApplication uiApplication;
    private Document document;
    private UIDocument uiDocument;

    public TopographyPointPicker(
        ISegmentManager               segmentManager,
        ISelectionFilterFactory       selectionFilterFactory,
        ICurveSplitter2               curveSplitter,
        IToolContext                  toolContext,
        ISurfaceEditor                surfaceEditor,
        IViewUpdater                  viewUpdater,
        ILocalizer                    localizer,
        IInitializer2                 initializer,
        IProfileEditor                profileEditor)
    {
        this.segmentManager = segmentManager;
        this.selectionFilterFactory = selectionFilterFactory;
        this.curveSplitter = curveSplitter;
        this.toolContext = toolContext;
        this.surfaceEditor = surfaceEditor;
        this.viewUpdater = viewUpdater;
        this.localizer = localizer;
        this.initializer = initializer;
        this.profileEditor = profileEditor;
    }

    public IList<XYZ> GetPoints(
        UIApplication                 uiApplication,
        ITopographyElement                        topography)
    {
        // This returns before SetContext runs, so the fields keep whatever values an earlier call
        // left in them.
        if (!topography.IsReady())
        {
            return new List<XYZ>();
        }
        SetContext(uiApplication, topography);
        SlabShapeEditor shapeEditor = topography.GetSlabShapeEditor();
        try
        {
            // The loop lists and the point groups are built in the same order, and the lookup
            // further down depends on their indexes matching.
            var list = LoadBoundaryCurves();
            var list2 = ToProfilePointGroups(list);
            var firstPoint = PickFirstPoint();
            // This is null when the pick throws, including a user cancel, when the picked element
            // has no Point geometry, or when segmentManager.FindPoint finds no match.
            if (firstPoint == null)
            {
                return new List<XYZ>();
            }
            // Once the point is activated, every later failure path passes it to CancelPoint.
            ActivatePoint(firstPoint);
            var group = FindGroupContaining(list2, firstPoint);
            if (group == null)
            {
                CancelPoint(firstPoint);
                return new List<XYZ>();
            }
            // IndexOf finds the group's position in list2, and that position selects the curves of
            // the same loop.
            var curves = list[list2.IndexOf(group)];
            var secondPoint = PickSecondPoint(group, firstPoint, curves);
            if (secondPoint == null)
            {
                CancelPoint(firstPoint);
                return new List<XYZ>();
            }
            var result = curveSplitter.SplitCurves(
                firstPoint,
                secondPoint,
                group,
                curves,
                toolContext.GetSplitOptions());
            // Only the second item of the splitter's tuple is returned to the caller.
            return result.Item2;
        }
        finally
        {
            if (shapeEditor != null)
            {
                ((IDisposable)shapeEditor).Dispose();
            }
        }
    }

    private void CancelPoint(IProfilePoint point)
    {
        point.Execute();
    }

    private void ActivatePoint(IProfilePoint point)
    {
        ((IEditCommand)point).Activate();
    }

    /// <summary>
    /// The surface editor, the paused input manager and the attached view updater are set up before
    /// the pick, and the finally block reverts them even when the pick throws.
    /// </summary>
    private IProfilePoint PickSecondPoint(IList<IProfilePoint> group, IProfilePoint firstPoint, IList<Curve> curves)
    {
        surfaceEditor.Initialize(document);
        ServiceContainer.GetInputManager().Suspend();
        viewUpdater.Attach(uiApplication);
        ServiceContainer.GetActiveUIDocument().SetLevel(false);
        try
        {
            FilterSettings settings = new FilterSettings();
            settings.SetEnabled(false);
            settings.SetFilter(new Func<PointGraphicControl, bool>(IsPointAllowed));
            initializer.StartTracking(uiApplication, settings);
            // PickObject throws when the user cancels, and the catch below turns that into null.
            Reference reference = uiDocument.Selection.PickObject(ObjectType.Element, selectionFilterFactory.CreateSecondPointFilter(group, firstPoint, curves), localizer.Translate2(MultiLangKey.SlSecondBorderTopoSurfPoint));
            return GetProfilePoint(reference);
        }
        catch (Exception)
        {
            return null;
        }
        finally
        {
            initializer.Stop();
            surfaceEditor.Reset();
            ServiceContainer.GetInputManager().Resume();
            viewUpdater.Detach();
        }
    }

    private IList<IProfilePoint> FindGroupContaining(IList<IList<IProfilePoint>> list, IProfilePoint point)
    {
        // The result is null when the point is in no group, and GetPoints then cancels the point.
        return list.FirstOrDefault((IList<IProfilePoint> group) => group.Contains(point));
    }

    private IProfilePoint PickFirstPoint()
    {
        try
        {
            FilterSettings settings = new FilterSettings();
            settings.SetEnabled(false);
            settings.SetFilter(new Func<PointGraphicControl, bool>(IsPointAllowed));
            initializer.StartTracking(uiApplication, settings);
            Reference reference = uiDocument.Selection.PickObject(ObjectType.Element, selectionFilterFactory.CreateFirstPointFilter(), localizer.Translate2(MultiLangKey.SlFirstBorderTopoSurfPoint));
            return GetProfilePoint(reference);
        }
        catch (Exception)
        {
            return null;
        }
        finally
        {
            initializer.Stop();
        }
    }

    /// <summary>
    /// This is the predicate given to the tracking filter of both picks. It allows a graphic
    /// control only when profileEditor contains its coordinates.
    /// </summary>
    private bool IsPointAllowed(PointGraphicControl control)
    {
        return profileEditor.ContainsSurfacePoint(control.GetCoordinates());
    }

    private IProfilePoint GetProfilePoint(Reference reference)
    {
        Element element = document.GetElement(reference);
        var xyz = GetPointCoordinates(element);
        if (xyz==null)
        {
            return null;
        }
        return segmentManager.FindPoint(xyz);
    }

    /// <summary>
    /// The method takes the coordinate of the first Point object in the element's geometry, or null
    /// if there is none.
    /// </summary>
    private XYZ GetPointCoordinates(Element element)
    {
        return ((from gob in element.get_Geometry(new Options())
                where gob is Point
                select gob).FirstOrDefault() as Point)?.Coord;
    }

    private IList<IList<IProfilePoint>> ToProfilePointGroups(IList<IList<Curve>> list)
    {
        return ((from curves in list
                select ToProfilePoints(curves)).ToList());
    }

    private IList<IProfilePoint> ToProfilePoints(IList<Curve> curves)
    {
        // Vertices with no matching profile point are dropped, so a group can be shorter than its
        // vertex list.
        return (from xyz in GetVertices(curves)
                select segmentManager.FindPoint(xyz) into point
                where point != null
                select point).ToList<IProfilePoint>();
    }

    /// <summary>
    /// For curves A→B and B→C the result is [A, B, C]. For a closed loop A→B→A the start appears
    /// twice, as [A, B, A]. An empty curve list throws at First.
    /// </summary>
    private IList<XYZ> GetVertices(IList<Curve> curves)
    {
        List<XYZ> list = new List<XYZ>
        {
            curves.First<Curve>().GetEndPoint(0)
        };
        List<XYZ> collection = (from curve in curves
                                select curve.GetEndPoint(1)).ToList<XYZ>();
        list.AddRange(collection);
        return list;
    }

    private IList<IList<Curve>> LoadBoundaryCurves()
    {
        return this.topography.GetBoundaryCurves();
    }

    /// <summary>
    /// Both document and uiDocument come from the active UI document of the given application.
    /// </summary>
    private void SetContext(UIApplication uiApplication, ITopographyElement topography)
    {
        this.uiApplication = uiApplication;
        this.topography = topography;
        this.document = uiApplication.ActiveUIDocument.Document;
        this.uiDocument = uiApplication.ActiveUIDocument;
    }
}
