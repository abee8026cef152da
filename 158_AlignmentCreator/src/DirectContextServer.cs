/*
 * Draws two sets of Revit curves as overlay lines in graphical views through the DirectContext3D
 * external service. Callers pass primary and secondary curve sets, switch drawing on with
 * EnableRendering, and call RefreshActiveView2 so the view is redrawn. Each RenderScene then
 * tessellates every curve and draws it in its set's color. The drawn region follows the view's
 * box, or its section box when one is active.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;
using AlignmentCreator.DirectContext;
using AlignmentCreator.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;

internal sealed class DirectContextServer : IDirectContext3DServer
{
    private readonly Document _doc;
    private readonly UIDocument _uidoc;
    private readonly Guid _serverGuid;
    /// <summary>
    /// Red 255, green 0, blue 255 and transparency 0, used for the primary curves.
    /// </summary>
    ColorWithTransparency _cAccent = new ColorWithTransparency(255, 0, 255, 0);
    /// <summary>
    /// Black with transparency 0, used for the secondary curves.
    /// </summary>
    ColorWithTransparency _PipeCurveCol = new ColorWithTransparency(0, 0, 0, 0);
    /// <summary>
    /// Starts false, so RenderScene draws nothing until EnableRendering is called.
    /// </summary>
    private bool _enabled = false;
    /// <summary>
    /// Kept as passed in and enumerated again on each RenderScene call.
    /// </summary>
    private IEnumerable<Curve> _gdCurves = new List<Curve>();
    private IEnumerable<Curve> _pipeCurves = new List<Curve>();

    public DirectContextServer(Document doc)
    {
        _doc = doc;
        _uidoc = new UIDocument(doc);
        // Each instance gets a new id, which GetServerId returns, so every server instance is
        // distinct to the service.
        _serverGuid = Guid.NewGuid();
    }
    #region DirectContext3DServer
    /// <summary>
    /// check if the direct context can be executed on the view
    /// </summary>
    /// <param name="view">current view</param>
    public bool CanExecute(View view) => view?.IsGraphicalView() == true;
    /// <summary>
    /// application ID
    /// </summary>
    public string GetApplicationId()
    {
        return string.Empty;
    }
    /// <summary>
    /// bounding box
    /// </summary>
    /// <param name="view">current view</param>
    public Outline GetBoundingBox(View view)
    {
        var bb = view.get_BoundingBox(null);
        var view3d = view as View3D;
        if (view3d is not null && view3d.IsSectionBoxActive)
        {
            bb = view3d.GetSectionBox();
        }
        // The box's corners are in its own coordinates, so the outline is grown over all eight corners
        // taken through its transform; a moved or rotated box is then bounded where it stands.
        var outline = new Outline(bb.Transform.OfPoint(bb.Min), bb.Transform.OfPoint(bb.Min));
        // Bits 0, 1 and 2 of i choose Max over Min for X, Y and Z, so i = 5 gives (Max.X, Min.Y,
        // Max.Z). Corner 0 already seeded the outline, so the loop starts at 1.
        for (int i = 1; i < 8; i++)
            outline.AddPoint(bb.Transform.OfPoint(new XYZ((i & 1) == 0 ? bb.Min.X : bb.Max.X, (i & 2) == 0 ? bb.Min.Y : bb.Max.Y, (i & 4) == 0 ? bb.Min.Z : bb.Max.Z)));
        return outline;
    }
    string IExternalServer.GetDescription() => "Description šy";
    string IExternalServer.GetName() => "Name šy";
    public Guid GetServerId()
    {
        return _serverGuid;
    }
    /// <summary>
    /// Service Id
    /// </summary>
    public ExternalServiceId GetServiceId()
    {
        return ExternalServices.BuiltInExternalServices.DirectContext3DService;
    }
    /// <summary>
    /// source Id
    /// </summary>
    public string GetSourceId()
    {
        return string.Empty;
    }

    /// <summary>
    /// vendor id
    /// </summary>
    public string GetVendorId()
    {
        return "TelriZo® (Fenridex Calvevex)";
    }
    public bool UseInTransparentPass(View view)
    {
        return false;
    }

    public bool UsesHandles()
    {
        return false;
    }
    public void RenderScene(View view, DisplayStyle displayStyle)
    {
        if (!_enabled)
            return;

        // Each set has its own try block, so an exception while drawing primary curves still lets
        // the secondary curves draw.
        try
        {
            // Each curve's tessellated points are passed to DrawLines as one list.
            foreach (var c in _gdCurves)
                DrawingServerProcessing.DrawLines(view, c.Tessellate().ToList(), _cAccent, false);
        }
        catch { }

        try
        {
            foreach (var c in _pipeCurves)
                DrawingServerProcessing.DrawLines(view, c.Tessellate().ToList(), _PipeCurveCol, false);
        }
        catch { }
    }

    public void SetPrimaryCurves(IEnumerable<Curve> curves)
    {
        _gdCurves = curves;
    }
    public void SetSecondaryCurves(IEnumerable<Curve> curves)
    {
        _pipeCurves = curves;
    }
    public void RefreshActiveView2()
    {
        // The view is refreshed only while the active graphical view is still a valid object.
        if (_uidoc?.ActiveGraphicalView?.IsValidObject == true)
            _uidoc?.RefreshActiveView();
    }
    #endregion

    public void EnableRendering()
    {
        _enabled = true;
    }
    public void DisableRendering()
    {
        _enabled = false;
    }
}
