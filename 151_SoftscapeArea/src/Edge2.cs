/*
 * Keeps sketch edges and their DirectShape previews in step, styles preview curves, and sends
 * commands into Revit's API context. Edge2 holds two endpoint states plus child segments placed by
 * normalized offsets along its line; UpdateGeometry moves each segment's endpoints onto that line,
 * reshapes only the previews whose points moved, then recurses into the segment's own edge.
 * LineStyleApplier must run ApplyLineStyles before curves can be styled, since that call captures
 * the document and builds the style map. RevitEventBridge queues a command on a shared
 * RequestHandler and raises an ExternalEvent. DirectShapeBuilder creates generic-model
 * DirectShapes, and FailureReporter posts a failure whose resolution deletes a duplicated wall
 * type.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SoftscapeArea.Handlers;
using bk = ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan.IniViewStateProvider; // 120's view preparation of its region picker, the same step (the views show the sketch's line styles)

internal sealed class Edge2
{
    private SelectionState start = default(SelectionState);
    private SelectionState end = default(SelectionState);
    private System.Guid uid = default(System.Guid);
    /// <summary>
    /// Loop this edge belongs to; Edge2 itself only stores it.
    /// </summary>
    private LoopNode owner = default(LoopNode);
    private int index = 0;
    private double length = 0.0;
    /// <summary>
    /// Id of the DirectShape that draws this edge; InvalidElementId means no line preview, so
    /// UpdateLineShape skips it.
    /// </summary>
    private ElementId shapeId = ElementId.InvalidElementId;
    /// <summary>
    /// Child pieces of this edge; each one's base and top offsets are normalized parameters along
    /// BuildLine's result.
    /// </summary>
    private List<SketchPlaneSettings> segments = new List<SketchPlaneSettings>();

    public SelectionState GetStart()
    {
        return this.start;
    }

    public void SetStart(SelectionState value)
    {
        this.start = value;
    }

    public SelectionState GetEnd()
    {
        return this.end;
    }

    public void SetEnd(SelectionState value)
    {
        this.end = value;
    }

    public System.Guid GetUid()
    {
        return this.uid;
    }

    public void SetUid(System.Guid value)
    {
        this.uid = value;
    }

    public LoopNode GetOwner()
    {
        return this.owner;
    }

    public void SetOwner(LoopNode value)
    {
        this.owner = value;
    }

    public int GetIndex()
    {
        return this.index;
    }

    public void SetIndex(int value)
    {
        this.index = value;
    }

    public double GetLength()
    {
        return this.length;
    }

    public void SetLength(double value)
    {
        this.length = value;
    }

    public ElementId GetShapeId()
    {
        return this.shapeId;
    }

    public void SetShapeId(ElementId value)
    {
        this.shapeId = value;
    }

    public List<SketchPlaneSettings> GetSegments()
    {
        return this.segments;
    }

    public void SetSegments(List<SketchPlaneSettings> value)
    {
        this.segments = value;
    }

    /// <summary>
    /// Returns null instead of throwing when the endpoints are too close for a bound line. The
    /// tolerance is Revit's ShortCurveTolerance once RevitEventBridge.Initialize has run; the catch
    /// covers any other CreateBound failure.
    /// </summary>
    public Autodesk.Revit.DB.Line BuildLine()
    {
        if (this.GetStart().Origin2().DistanceTo(this.GetEnd().Origin2()) <= AppConfig.DefaultTolerance)
        {
            return null;
        }

        try
        {
            return Autodesk.Revit.DB.Line.CreateBound(this.GetStart().Origin2(), this.GetEnd().Origin2());
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Does nothing when BuildLine gives null. Example: a 10 ft line with base offset 0.2 and top
    /// offset 0.5 places the segment at 2 ft and 5 ft from the start; if neither point moved, no
    /// shape is touched.
    /// </summary>
    public void UpdateGeometry(Dictionary<ElementId, DirectShape> shapes, Document document)
    {
        Autodesk.Revit.DB.Line line = this.BuildLine();
        if (line == null)
            return;
        foreach (SketchPlaneSettings segment in this.GetSegments())
        {
            // The true argument makes the offsets normalized, so 0 is the start and 1 is the end
            // regardless of the line's length.
            XYZ startPoint = line.Evaluate(segment.GetBaseOffset(), true);
            XYZ endPoint = line.Evaluate(segment.GetTopOffset(), true);
            bool startChanged = !segment.GetOptions().GetStart().Origin2().IsAlmostEqualTo(startPoint);
            bool endChanged = !segment.GetOptions().GetEnd().Origin2().IsAlmostEqualTo(endPoint);
            if (startChanged)
            {
                segment.GetOptions().GetStart().Origin2(startPoint);
                UpdatePointShape(segment.GetOptions().GetStart(), shapes, document);
            }

            if (endChanged)
            {
                segment.GetOptions().GetEnd().Origin2(endPoint);
                UpdatePointShape(segment.GetOptions().GetEnd(), shapes, document);
            }

            // The segment's line and its own children are rebuilt only after both endpoints are
            // written, so the recursion sees the new positions.
            if (startChanged || endChanged)
            {
                UpdateLineShape(segment.GetOptions(), shapes, document);
                segment.GetOptions().UpdateGeometry(shapes, document);
            }
        }
    }

    /// <summary>
    /// The shapes dictionary is a cache shared across calls: a miss falls back to the document and
    /// stores what it finds, so later edges reuse it. States with InvalidElementId have no point
    /// preview and are skipped.
    /// </summary>
    private void UpdatePointShape(SelectionState state, Dictionary<ElementId, DirectShape> shapes, Document document)
    {
        if (state.GetReference() != ElementId.InvalidElementId)
        {
            DirectShape shape;
            if (!shapes.TryGetValue(state.GetReference(), out shape))
            {
                shape = document.GetElement(state.GetReference()) as DirectShape;
                if (shape != null)
                {
                    shapes[state.GetReference()] = shape;
                }
            }

            // IsValidObject skips shapes deleted from the document since they were cached.
            if (shape != null && shape.IsValidObject)
            {
                shape.SetShape(new Point[] { Point.Create(state.Origin2()) });
            }
        }
    }

    /// <summary>
    /// Reads the id and line from the edge passed in, not from this instance, so it can redraw a
    /// segment's edge; a null line (collapsed endpoints) leaves the old shape as it is.
    /// </summary>
    private void UpdateLineShape(Edge2 edge, Dictionary<ElementId, DirectShape> shapes, Document document)
    {
        if (edge.GetShapeId() != ElementId.InvalidElementId)
        {
            Autodesk.Revit.DB.Line line = edge.BuildLine();
            if (line != null)
            {
                DirectShape shape;
                if (!shapes.TryGetValue(edge.GetShapeId(), out shape))
                {
                    shape = document.GetElement(edge.GetShapeId()) as DirectShape;
                    if (shape != null)
                    {
                        shapes[edge.GetShapeId()] = shape;
                    }
                }

                if (shape != null && shape.IsValidObject)
                {
                    shape.SetShape(new Autodesk.Revit.DB.Line[] { line });
                }
            }
        }
    }
}

/// <summary>
/// Styles are resolved per document on each ApplyLineStyles call; until that call, styleIds is null
/// and SetCurveStyles does nothing.
/// </summary>
internal sealed class LineStyleApplier : ILineStyleApplier
{
    private readonly bk viewService = default(bk);
    private UIDocument uiDocument = default(UIDocument);
    private Document document = default(Document);
    private UIApplication uiApplication = default(UIApplication);
    private ValueTuple<Color, Color, bool> colors = default(ValueTuple<Color, Color, bool>);
    private Dictionary<LineStyleLayer, ElementId> styleIds = default(Dictionary<LineStyleLayer, ElementId>);
    public LineStyleApplier(bk service)
    {
        this.viewService = service;
    }

    /// <summary>
    /// Order matters: CaptureContext sets the document that BuildStyleMap searches, and the map
    /// must exist before GetStyleIds reads it.
    /// </summary>
    public void ApplyLineStyles(UIApplication application)
    {
        this.CaptureContext(application);
        this.colors = this.GetColors();
        this.styleIds = this.BuildStyleMap();
        // Only the active graphical view is passed, together with the ids of the styles that were
        // found.
        this.viewService.SetViews(this.document, new List<Autodesk.Revit.DB.View>() { application.ActiveUIDocument.ActiveGraphicalView }, this.GetStyleIds());
    }

    /// <summary>
    /// Missing styles come back from BuildStyleMap as InvalidElementId, for which GetElement
    /// returns null, so the filter drops them; the result may be empty.
    /// </summary>
    private IList<ElementId> GetStyleIds()
    {
        return (from style in (from pair in this.styleIds
                               select this.document.GetElement(pair.Value)).Where(delegate (Element element)
                               {
                                   return element != null && !(element.Id == ElementId.InvalidElementId);
                               }).Cast<GraphicsStyle>()
                select style.Id).ToList<ElementId>();
    }

    /// <summary>
    /// The map holds only LayerSketch, so SetCurveStyles with any other layer throws
    /// KeyNotFoundException from the indexer.
    /// </summary>
    private Dictionary<LineStyleLayer, ElementId> BuildStyleMap()
    {
        var dictionary = new Dictionary<LineStyleLayer, ElementId>();
        dictionary.Add(LineStyleLayer.LayerSketch, this.FindGraphicsStyleId(ElementId.Parse(ResourceStrings.ahr(-1037884779))));
        return dictionary;
    }

    public void SetCurveStyles(IList<Curve> curves, LineStyleLayer layer)
    {
        if (this.styleIds == null)
        {
            return;
        }

        // The id may be InvalidElementId when no matching style was found; a curve that refuses an
        // id is skipped by the empty catch, so the other curves are still styled.
        ElementId styleId = this.styleIds[layer];
        foreach (Autodesk.Revit.DB.Curve curve in curves)
        {
            try
            {
                curve.SetGraphicsStyleId(styleId);
            }
            catch
            {
            }
        }
    }

    public void SetCurveStyle(Autodesk.Revit.DB.Curve curve, LineStyleLayer layer)
    {
        this.SetCurveStyles(new List<Autodesk.Revit.DB.Curve>() { curve }, layer);
    }

    private void CaptureContext(UIApplication application)
    {
        this.uiDocument = application.ActiveUIDocument;
        this.document = application.ActiveUIDocument.Document;
        this.uiApplication = application;
    }

    /// <summary>
    /// Matches on the integer value of the style's category id and takes the first match; returns
    /// InvalidElementId, never null, when the document has none.
    /// </summary>
    private ElementId FindGraphicsStyleId(ElementId categoryId)
    {
        GraphicsStyle style = (from candidate in new FilteredElementCollector(this.document).OfClass(typeof(GraphicsStyle)).Cast<GraphicsStyle>()
                               where candidate.GraphicsStyleCategory.Id.IntegerValue == categoryId.IntegerValue
                               select candidate).FirstOrDefault<GraphicsStyle>();

        ElementId styleId = (style == null) ? null : style.Id;
        if (styleId == null)
        {
            return ElementId.InvalidElementId;
        }

        return styleId;
    }

    /// <summary>
    /// Reads the color options afresh on each call, so ApplyGhostOverride uses the current
    /// background color rather than the tuple cached in colors.
    /// </summary>
    private ValueTuple<Color, Color, bool> GetColors()
    {
        return ReadColorOptions();
    }

    private ValueTuple<Color, Color, bool> ReadColorOptions()
    {
        var colorOptions = ColorOptions.GetColorOptions();
        return new ValueTuple<Color, Color, bool>(colorOptions.SelectionColor, colorOptions.BackgroundColor, colorOptions.SelectionSemitransparent);
    }

    /// <summary>
    /// Views that disallow overrides, such as some schedules or templates, are left unchanged.
    /// Otherwise the element gets fully transparent surfaces and projection lines drawn in the
    /// option's background color.
    /// </summary>
    public void ApplyGhostOverride(ElementId elementId, Autodesk.Revit.DB.View view)
    {
        if (!view.AreGraphicsOverridesAllowed())
        {
            return;
        }

        var overrides = view.GetElementOverrides(elementId);
        overrides.SetSurfaceTransparency(100);
        overrides.SetProjectionLineColor(this.GetColors().Item2);
        view.SetElementOverrides(elementId, overrides);
    }
}

/// <summary>
/// The handler and event are static, so one queue serves every caller until Shutdown clears them.
/// </summary>
internal static class RevitEventBridge
{
    private static RequestHandler requestHandler;
    private static ExternalEvent externalEvent;
    private static EnvPlantingSettings settings;
    internal static void Initialize(UIApplication application)
    {
        NativeMethods.ami();
        AppConfig.Initialize();
        AppConfig.SetEnabled(true);
        // BuildLine compares against this value, so Edge2 rejects the same short lengths that
        // Line.CreateBound would.
        AppConfig.DefaultTolerance = application.Application.ShortCurveTolerance;
        // The event is created here and created again by the Submit call below, which replaces it.
        externalEvent = ExternalEvent.Create(requestHandler = new RequestHandler());
        Submit(AppConfig.GetCurrentPhase());
    }

    /// <summary>
    /// A new ExternalEvent is made on each call and replaces the stored one. Raise only schedules
    /// the handler, which Revit runs later in a valid API context and which then reads the queued
    /// command.
    /// </summary>
    internal static void Submit(CommandId command)
    {
        if (requestHandler == null)
        {
            requestHandler = new RequestHandler();
        }

        externalEvent = ExternalEvent.Create(requestHandler);
        requestHandler.GetRequestQueue().aja(command);
        externalEvent.Raise();
    }

    /// <summary>
    /// After this, Submit and CreateEvent build a new RequestHandler on demand, so commands queued
    /// on the old one are not carried over.
    /// </summary>
    internal static void Shutdown()
    {
        requestHandler = null;
        if (externalEvent != null)
        {
            externalEvent.Dispose();
            externalEvent = null;
        }
    }

    /// <summary>
    /// Shares the static handler, so events from here and from Submit feed the same queue.
    /// </summary>
    internal static ExternalEvent CreateEvent()
    {
        if (requestHandler == null)
        {
            requestHandler = new RequestHandler();
        }

        return ExternalEvent.Create(requestHandler);
    }

    /// <summary>
    /// blu and blv are recorded as pending actions; every other command becomes the current phase.
    /// The window calls run for all three cases.
    /// </summary>
    internal static void DispatchRequest(CommandId command)
    {
        if (command == CommandId.blu)
        {
            AppConfig.SetPendingAction(ExecutionStatus.bfr);
        }
        else
            if (command == CommandId.blv)
        {
            AppConfig.SetPendingAction(ExecutionStatus.bfs);
        }
        else
        {
            AppConfig.SetCurrentPhase(command);
        }

        NativeMethods.FocusMainWindow();
        NativeMethods.PostCancel();
        return;
    }
}

internal sealed class FailureReporter
{
    private static FailureDefinitionId failureId = null;
    /// <summary>
    /// The same fixed Guid identifies the definition at registration and in each posted message.
    /// </summary>
    private readonly static Guid failureGuid = new Guid(ResourceStrings.ahr(-1037883159));
    /// <summary>
    /// Runs once: the id is assigned before the try, so a failed registration is not retried and
    /// PostDeletionFailure still goes ahead.
    /// </summary>
    public static void RegisterDefinition()
    {
        if (failureId != null)
            return;
        failureId = new FailureDefinitionId(failureGuid);
        try
        {
            var description = Localizer.Translate(ResourceStrings.ahr(-1037883198));
            var resolutionCaption = Localizer.Translate(ResourceStrings.ahr(-1037883229));
            FailureDefinition.CreateFailureDefinition(failureId, FailureSeverity.Error, description).AddResolutionType(FailureResolutionType.DeleteElements, resolutionCaption, typeof(DeleteElements));
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Each call duplicates a wall type and posts an error-level failure whose DeleteElements
    /// resolution removes that new type; nothing is posted before RegisterDefinition.
    /// </summary>
    public static void PostDeletionFailure(Document document)
    {
        if (failureId == null)
            return;
        try
        {
            var wallType = CreatePlaceholderWallType(document);
            var message = new FailureMessage(new FailureDefinitionId(failureGuid));
            message.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(document, wallType.Id));
            document.PostFailure(message);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Copies the first wall type in the document under a name not yet used by any wall type.
    /// </summary>
    private static Element CreatePlaceholderWallType(Document document)
    {
        var wallTypes = new FilteredElementCollector(document).OfClass(typeof(WallType)).ToElements();
        var wallType = (WallType)wallTypes.FirstOrDefault();
        var existingNames = wallTypes.Select(element => element.Name).ToList<string>();
        var name = FailureReporter.GetUniqueName(ResourceStrings.ahr(-1037883258), existingNames);
        return wallType.Duplicate(name);
    }

    /// <summary>
    /// Example: base "X" with existing names "X" and "X_0" gives "X_1"; a base name not in the list
    /// comes back unchanged.
    /// </summary>
    private static string GetUniqueName(string baseName, List<string> existingNames)
    {
        if (!(from name in existingNames
              where name == baseName
              select name).Any<string>())
        {
            return baseName;
        }

        return (from number in Enumerable.Range(0, int.MaxValue)
                select $"{baseName}_{number}").FirstOrDefault((string candidate) => !(from name in existingNames
                                                                                      where name == candidate
                                                                                      select name).Any());
    }
}

/// <summary>
/// SetDocument must be called before either Create method, because both pass the stored document to
/// DirectShape.CreateElement.
/// </summary>
internal sealed class DirectShapeBuilder : DocumentPreparer
{
    private Document document = default(Document);
    public void SetDocument(Document value)
    {
        this.document = value;
    }

    public ElementId CreatePointShape(Point point)
    {
        // Shapes go into the Generic Models category and are passed to SetDirectShapeFlag with
        // true.
        DirectShape shape = DirectShape.CreateElement(this.document, new ElementId(BuiltInCategory.OST_GenericModel));
        shape.SetShape(new GeometryObject[] { point });
        RevitGeometryExtensions.SetDirectShapeFlag(shape, true);
        return shape.Id;
    }

    public ElementId CreateCurveShape(IList<Autodesk.Revit.DB.Curve> curves)
    {
        DirectShape shape = DirectShape.CreateElement(this.document, new ElementId(BuiltInCategory.OST_GenericModel));
        // Unbound curves are swapped for bound splines before styling and SetShape.
        var arr = this.SplitUnboundCurves(curves).ToArray<Autodesk.Revit.DB.Curve>();
        RevitGeometryExtensions.ApplyGraphicsStyle(arr, this.document, false);
        shape.SetShape(arr);
        RevitGeometryExtensions.SetDirectShapeFlag(shape, true);
        return shape.Id;
    }

    public ElementId CreateCurveShape(Autodesk.Revit.DB.Curve curve)
    {
        return this.CreateCurveShape(new List<Autodesk.Revit.DB.Curve>() { curve });
    }

    private IList<Autodesk.Revit.DB.Curve> SplitUnboundCurves(IList<Autodesk.Revit.DB.Curve> curves)
    {
        return curves.SelectMany(this.SplitUnboundCurve).ToList<Autodesk.Revit.DB.Curve>();
    }

    /// <summary>
    /// A null curve is passed through as a one-item list holding null; bound curves are returned as
    /// they are.
    /// </summary>
    private IEnumerable<Autodesk.Revit.DB.Curve> SplitUnboundCurve(Autodesk.Revit.DB.Curve curve)
    {
        Autodesk.Revit.DB.Curve candidate = curve;
        if (candidate == null)
            return new List<Autodesk.Revit.DB.Curve>() { curve };
        if (!candidate.IsBound)
        {
            return SplitInTwo(candidate);
        }

        return new List<Autodesk.Revit.DB.Curve>() { candidate };
    }

    /// <summary>
    /// A curve that tessellates to fewer than 3 points yields an empty list, so it drops out of the
    /// shape.
    /// </summary>
    private static List<Autodesk.Revit.DB.Curve> SplitInTwo(Autodesk.Revit.DB.Curve curve)
    {
        var points = curve.Tessellate().ToList<XYZ>();
        if (points.Count < 3)
        {
            return new List<Autodesk.Revit.DB.Curve>();
        }

        // Example: 5 points give middle 2; the first half takes indices 0 to 2 and the second
        // takes 2 to 4, so the halves share point 2 and meet without a gap.
        int middle = (int)Math.Truncate(points.Count / 2.0);
        var firstHalf = (from k in Enumerable.Range(0, middle + 1)
                         select points[k]).ToList<XYZ>();
        var secondHalf = (from k in Enumerable.Range(middle, points.Count - 1 - middle + 1)
                          select points[k]).ToList<XYZ>();
        var result = new List<Autodesk.Revit.DB.Curve>() { HermiteSpline.Create(firstHalf, false), HermiteSpline.Create(secondHalf, false) };
        result.ForEach(delegate (Autodesk.Revit.DB.Curve part)
        {
            part.Tessellate();
        });
        return result;
    }
}
