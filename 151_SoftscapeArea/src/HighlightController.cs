/*
 * Shows an image label in the canvas at a target's origin when the user picks near that target,
 * and hides the label once the cursor moves away. AttachServer registers and activates a temporary
 * graphics server, starts tracking the active view and starts the timer. Highlight then resolves
 * each pick to a target, taken from the list passed in or, when enabled, built from a picked curve
 * or edge; OnMouseMove hides the label. DetachServer undoes the attachment in reverse order. A
 * single in-canvas control is created and then reused for every later highlight.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

internal partial class HighlightController
{
    private Autodesk.Revit.DB.Document document;
    private Autodesk.Revit.UI.UIDocument uiDocument;
    /// <summary>
    /// The open UIView that matches the active graphical view, refreshed on each view activation;
    /// while it is null, FindTarget returns nothing and OnMouseMove does nothing.
    /// </summary>
    private Autodesk.Revit.UI.UIView activeUIView;
    private TemporaryGraphicsServer server;
    private TemporaryGraphicsManager graphicsManager;
    private MultiServerService service;
    private DebounceTimer debounceTimer;
    private DrawSettings drawSettings;
    /// <summary>
    /// Target whose label is showing, or null when nothing is highlighted.
    /// </summary>
    public SketchRequest currentTarget;
    private Guid serverId = new Guid(GUIDs.HighLightDrawServerGUID);
    /// <summary>
    /// Copy of the caller's list taken at construction; later changes to the caller's list are not
    /// seen here.
    /// </summary>
    private List<SketchRequest> targets = new List<SketchRequest>();

    public HighlightController(Document document, IList<SketchRequest> targets, DrawSettings settings)
    {
        this.document = document;
        uiDocument = new UIDocument(document);
        // A null settings argument falls back to default settings.
        drawSettings = settings ?? new DrawSettings();
        graphicsManager = TemporaryGraphicsManager.GetTemporaryGraphicsManager(this.document);
        server = new TemporaryGraphicsServer(serverId);
        service = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.TemporaryGraphicsHandlerService) as MultiServerService;
        this.targets = targets.ToList();

        debounceTimer = new DebounceTimer();
        // OnMouseMove is given to the timer as its handler, with 300 as its interval.
        debounceTimer?.SetInterval(300);
        debounceTimer?.SetHandler(OnMouseMove);
    }

    public void AttachServer()
    {
        try
        {
            // Registration and activation are each skipped when already done, so a server id left
            // from an earlier attachment is not added twice. Errors are swallowed, and the view
            // subscription below still happens.
            if (!service.GetRegisteredServerIds().Any(IsSameServer))
            {
                service?.AddServer(server);
            }

            var activeServerIds = service?.GetActiveServerIds();
            if (!activeServerIds.Any(IsSameActiveServer))
            {
                activeServerIds.Add(serverId);
                service?.SetActiveServers(activeServerIds);
            }
        }
        catch (Exception exception)
        {
        }

        // Each call adds another subscription, so pair every AttachServer with one DetachServer.
        // The direct call right after it picks up the view that is already active, because the
        // event fires only on later changes.
        uiDocument.Application.ViewActivated += OnViewActivated;
        OnViewActivated(uiDocument.Application, null);

        debounceTimer?.Start();
    }

    public void DetachServer()
    {
        try
        {
            debounceTimer?.Stop();

            // Unsubscribing is skipped when the application object is no longer valid.
            if (uiDocument?.Application?.IsValidObject == true)
            {
                uiDocument.Application.ViewActivated -= OnViewActivated;
            }

            // The label is cleared before the server is deactivated and removed.
            graphicsManager?.Clear();

            var activeServerIds = service?.GetActiveServerIds();
            if (activeServerIds.Any(IsSameActiveServer))
            {
                activeServerIds.Remove(serverId);
                service?.SetActiveServers(activeServerIds);
            }

            if (service.GetRegisteredServerIds().Any(IsSameServer))
            {
                service?.RemoveServer(serverId);
            }
        }
        catch (Exception exception)
        {
        }
    }

    /// <summary>
    /// Clear highlighting when the cursor leaves the tag
    /// </summary>
    /// <param name="screenPos"></param>
    private void OnMouseMove(System.Drawing.Point screenPos)
    {
        if (currentTarget != null && activeUIView?.IsValidObject == true)
        {
            // Both points are in screen pixels: the target origin is projected through the active
            // view's zoom corners, and screenPos is the cursor. Example: tag at (100,100) and
            // cursor at (130,140) are 50 apart; with DefaultWidth 40 the label is hidden.
            var tagPos = ToScreenPoint(activeUIView, currentTarget.GetOrigin());

            var distance = GetDistance(tagPos.X, tagPos.Y, screenPos.X, screenPos.Y);
            if (distance > drawSettings.DefaultWidth)
            {
                ClearHighlight();
            }
        }
    }

    /// <summary>
    /// Track the active view
    /// </summary>
    /// <param name="newSelectedView"></param>
    /// <param name="args"></param>
    private void OnViewActivated(object newSelectedView, ViewActivatedEventArgs args)
    {
        try
        {
            // Null when no open UIView matches the active view; FindTarget then returns null until
            // another view is activated.
            activeUIView = uiDocument.GetOpenUIViews().FirstOrDefault(IsSameView);

            // Drops the label from the previous view; currentTarget is left as it was.
            graphicsManager?.Clear();
        }
        catch (Exception exception)
        {
        }
    }

    /// <summary>
    /// Clear highlighting
    /// </summary>
    public void ClearHighlight()
    {
        if (currentTarget != null)
        {
            // The label is hidden, not removed, so Highlight can update and show the same control
            // again.
            var ids = graphicsManager.GetAll();
            if (ids.Any())
            {
                graphicsManager?.SetVisibility(ids.First(), false);
            }
        }

        currentTarget = null;
    }

    /// <summary>
    /// Check highlighting of envelopes
    /// </summary>
    /// <param name="pickedRef"></param>
    /// <param name="pos"></param>
    public void Highlight(Reference pickedRef, XYZ pos)
    {
        // Check
        if (pos == null || pickedRef == null || uiDocument?.ActiveGraphicalView?.IsValidObject != true)
        {
            return;
        }
        var target = FindTarget(pickedRef, pos);
        var imagePath = string.Empty;
        // No label is shown when no target is found, when the target's mode has no entry in
        // LabelsByKey, or when the mapped image file is missing; any existing label is hidden
        // instead.
        if (target == null
            || drawSettings?.LabelsByKey?.TryGetValue(target.GetMode(), out imagePath) != true
            || !File.Exists(imagePath))
        {
            ClearHighlight();
            return;
        }
        var textTag = new InCanvasControlData(imagePath, target.GetOrigin());
        var ids = graphicsManager.GetAll();

        // The first highlight adds the single control to the active view; later ones replace its
        // image and position and make it visible again.
        if (!ids.Any())
        {
            graphicsManager?.AddControl(textTag, uiDocument.ActiveGraphicalView.Id);
        }
        else
        {
            graphicsManager?.UpdateControl(ids.First(), textTag);
            graphicsManager?.SetVisibility(ids.First(), true);
        }

        currentTarget = target;
    }

    /// <summary>
    /// Find env in within error margin
    /// </summary>
    /// <param name="pickedRef"></param>
    /// <param name="pickedPos"></param>
    /// <returns></returns>
    private SketchRequest FindTarget(Reference pickedRef, XYZ pickedPos)
    {
        if (activeUIView?.IsValidObject != true)
        {
            return null;
        }

        // IsOnReference narrows the list to targets tied to the picked reference; only those are
        // tested by screen distance.
        var envs = targets?.Where(target => IsOnReference(target, pickedRef));
        if (envs.Any())
        {
            var viewWindow = activeUIView.GetWindowRectangle();

            // Get zoom point
            IList<XYZ> cornersinPoints = new List<XYZ>();
            try
            {
                cornersinPoints = activeUIView.GetZoomCorners();
            }
            catch
            {
            }

            // Without both zoom corners no projection is possible, so null is returned here even
            // when edge picking is enabled.
            if (cornersinPoints.Count < 2)
            {
                return null;
            }

            // Check distance from selection to envs
            foreach (var env in envs)
            {
                // Target and pick are projected with the same corners and window, so the test is
                // in pixels; the first target within DefaultWidth wins, in list order.
                var uvEnv = ToScreenPoint(cornersinPoints, viewWindow, uiDocument.ActiveGraphicalView, env.GetOrigin());
                var uvSelect = ToScreenPoint(cornersinPoints, viewWindow, uiDocument.ActiveGraphicalView, pickedPos);
                if (GetDistance(uvEnv.X, uvEnv.Y, uvSelect.X, uvSelect.Y) <= drawSettings.DefaultWidth)
                {
                    return env;
                }
            }
        }

        // Reached when no listed target is close enough or none matched the reference.
        if (drawSettings.IsEnabled)
        {
            return PickEdgeTarget(pickedRef, pickedPos);
        }

        return null;
    }

    /// <summary>
    /// Create a target from a picked curve or edge
    /// </summary>
    /// <param name="pickedRef"></param>
    /// <param name="pickedPos"></param>
    private SketchRequest PickEdgeTarget(Reference pickedRef, XYZ pickedPos)
    {
        var geometryObject = document.GetElement(pickedRef).GetGeometryObjectFromReference(pickedRef);
        SketchRequest env = null;
        // Any other geometry, such as a face, gives null, so nothing is highlighted.
        if (geometryObject is Curve || geometryObject is Edge)
        {
            // Builds a new request at the picked point holding only the picked element, always
            // with ItemKey.Landscape as its mode.
            env = new SketchRequest(pickedPos, new List<ElementId> {pickedRef.ElementId}, ItemKey.Landscape);
        }

        return env;
    }

    private double GetDistance(double uvx, double uvy, double pos_x, double pos_y)
    {
        var xdiff = pos_x - uvx;
        var ydiff = pos_y - uvy;

        // Euclidean distance; for example (0,0) to (3,4) gives 5.
        var distance = Math.Sqrt(xdiff * xdiff + ydiff * ydiff);

        return distance;
    }

    /// <summary>
    /// Convert environment center to UV
    /// </summary>
    /// <param name="openUiView"></param>
    /// <param name="envCenter"></param>
    /// <returns></returns>
    private System.Windows.Point ToScreenPoint(UIView openUiView, XYZ envCenter)
    {
        // Window and corners always come from activeUIView; only the view directions come from
        // openUiView.
        var viewWindow = activeUIView.GetWindowRectangle();

        IList<XYZ> cornersinPoints = new List<XYZ>();
        try
        {
            cornersinPoints = activeUIView.GetZoomCorners();
        }
        catch
        {
        }

        if (cornersinPoints.Count < 2)
        {
            // Returns the point (0,0) when the corners are unavailable.
            return default;
        }
        var view = document.GetElement(openUiView.ViewId) as Autodesk.Revit.DB.View;
        var activeUV = ToScreenPoint(cornersinPoints, viewWindow, view, envCenter);

        return activeUV;
    }

    /// <summary>
    /// Convert to UV
    /// </summary>
    /// <param name="cornersinPoints"></param>
    /// <param name="viewWindown"></param>
    /// <param name="view"></param>
    /// <param name="P"></param>
    /// <returns></returns>
    private System.Windows.Point ToScreenPoint(IList<XYZ> cornersinPoints, Autodesk.Revit.DB.Rectangle viewWindown, Autodesk.Revit.DB.View view, XYZ P)
    {
        // P0 and P1 are the lower-left and upper-right zoom corners in model coordinates.
        var P0 = cornersinPoints[0];
        var P1 = cornersinPoints[1];

        var iX = P1.Subtract(P0).DotProduct(view.RightDirection);
        var iY = P1.Subtract(P0).DotProduct(view.UpDirection);

        var A = P.Subtract(P0);
        // u and v are the fractions of the visible width and height, measured from the lower-left
        // corner along the view's right and up directions.
        var u_UV = A.DotProduct(view.RightDirection) / iX;
        var v_UV = A.DotProduct(view.UpDirection) / iY;

        var width = viewWindown.Right - viewWindown.Left;
        var height = viewWindown.Bottom - viewWindown.Top;
        var pos_x = viewWindown.Left + u_UV * width;
        // Screen y grows downward, so v is measured up from the window's bottom edge. Example: a
        // window with left 0, right 800, top 0 and bottom 600, with u 0.25 and v 0.5, gives (200,
        // 300).
        var pos_y = viewWindown.Bottom - v_UV * height;

        return new System.Windows.Point(pos_x, pos_y);
    }

    private bool IsSameServer(Guid guid)
    {
        var result = guid.Equals(serverId);
        return result;
    }

    private bool IsSameActiveServer(Guid guid)
    {
        var result = guid.Equals(serverId);
        return result;
    }

    private bool IsSameView(UIView view)
    {
        // Compares against the active graphical view at the time of the call.
        var result = view.ViewId.Equals(uiDocument.ActiveGraphicalView.Id);
        return result;
    }
}
