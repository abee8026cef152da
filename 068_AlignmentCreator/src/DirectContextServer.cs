/*
 * Draws two sets of Revit curves as lines in graphical views through the DirectContext3D external
 * service. Primary curves are drawn in opaque magenta and secondary ones in opaque black. Revit
 * asks CanExecute and GetBoundingBox for each view and then calls RenderScene, which draws nothing
 * until _isEnabled is true. Each instance takes a new Guid at construction, so every server
 * registers under its own id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlignmentCreator.DirectContext;
using AlignmentCreator.Extensions;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;

internal sealed partial class DirectContextServer : IDirectContext3DServer, IExternalServer
{
    private Document _document;
    private UIDocument _uiDocument;
    private Guid _serverId;
    private ColorWithTransparency _primaryColor = new ColorWithTransparency(255u, 0u, 255u, 0u);
    private ColorWithTransparency _secondaryColor = new ColorWithTransparency(0u, 0u, 0u, 0u);
    private bool _isEnabled = false;
    private IEnumerable<Curve> _primaryCurves = new List<Curve>();
    private IEnumerable<Curve> _secondaryCurves = new List<Curve>();

    public DirectContextServer(Document document)
    {
        _document = document;
        _uiDocument = new UIDocument(document);
        _serverId = Guid.NewGuid();
    }

    public bool CanExecute(View view)
    {
        // A null view or a non-graphical one is not drawn into.
        return view?.IsGraphicalView() ?? false;
    }

    public string GetApplicationId()
    {
        return string.Empty;
    }

    public Outline GetBoundingBox(View view)
    {
        // Starts from the view's own box; in a 3D view with an active section box, the section box
        // replaces it.
        BoundingBoxXYZ boundingBox = view.get_BoundingBox(null);
        if (view is View3D view3D && view3D.IsSectionBoxActive)
        {
            boundingBox = view3D.GetSectionBox();
        }

        // The box's corners are in its own coordinates, so the outline is grown over all eight corners
        // taken through its transform; a moved or rotated box is then bounded where it stands.
        var outline = new Outline(boundingBox.Transform.OfPoint(boundingBox.Min), boundingBox.Transform.OfPoint(boundingBox.Min));
        // Corner i takes Max on an axis when that axis's bit is set. For example, i = 5 (binary
        // 101) gives (Max.X, Min.Y, Max.Z). Corner i = 0 is Min, which is already in the outline.
        for (int i = 1; i < 8; i++)
            outline.AddPoint(boundingBox.Transform.OfPoint(new XYZ((i & 1) == 0 ? boundingBox.Min.X : boundingBox.Max.X, (i & 2) == 0 ? boundingBox.Min.Y : boundingBox.Max.Y, (i & 4) == 0 ? boundingBox.Min.Z : boundingBox.Max.Z)));
        return outline;
    }

    string IExternalServer.GetDescription() => "Description šy";
    string IExternalServer.GetName() => "Name šy";
    public Guid GetServerId()
    {
        return _serverId;
    }

    public ExternalServiceId GetServiceId()
    {
        return ExternalServices.BuiltInExternalServices.DirectContext3DService;
    }

    public string GetSourceId()
    {
        return string.Empty;
    }

    public string GetVendorId()
    {
        return "YOUR_VENDOR_ID";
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
        if (!_isEnabled) return;

        try
        {
            // The primary set has its own try, so a curve that fails to tessellate or draw stops
            // the rest of that set but not the secondary one; failures are swallowed.
            foreach (Curve curve in _primaryCurves)
            {
                DrawingServerProcessing.DrawLines(view, curve.Tessellate().ToList(), _primaryColor, false);
            }
        }
        catch
        {
        }

        try
        {
            foreach (Curve curve in _secondaryCurves)
            {
                DrawingServerProcessing.DrawLines(view, curve.Tessellate().ToList(), _secondaryColor, false);
            }
        }
        catch
        {
        }
    }
}
