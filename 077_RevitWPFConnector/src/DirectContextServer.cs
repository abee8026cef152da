/*
 * Plugs into Revit's DirectContext3D service for every view, reports the view's bounding box as
 * the drawing extent, and hands all drawing to RenderCallback.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;
using System;

internal sealed class DirectContextServer : IDirectContext3DServer
{
    /// <summary>
    /// A fresh GUID per instance makes each instance a distinct server to the registry.
    /// </summary>
    private Guid GuidId { get; } = Guid.NewGuid();
    public Action RenderCallback;

    public bool CanExecute(View dBView) { return true; }
    public string GetApplicationId() { return string.Empty; }
    public Outline GetBoundingBox(View dBView)
    {
        BoundingBoxXYZ bbox = dBView.get_BoundingBox(null);
        // A view with no bounding box yields no outline.
        if (bbox == null) return null;
        Transform t = bbox.Transform;
        Outline outline = null;
        // Bits of i pick the corner: bit 0 chooses X, bit 1 Y, bit 2 Z, so i = 5 gives (MaxX,
        // MinY, MaxZ). Each corner goes through the box transform before growing the outline.
        for (int i = 0; i < 8; i++)
        {
            XYZ p = t.OfPoint(new XYZ(
                (i & 1) == 0 ? bbox.Min.X : bbox.Max.X,
                (i & 2) == 0 ? bbox.Min.Y : bbox.Max.Y,
                (i & 4) == 0 ? bbox.Min.Z : bbox.Max.Z));
            if (outline == null) outline = new Outline(p, p);
            else outline.AddPoint(p);
        }
        return outline;
    }
    public Guid GetServerId() { return GuidId; }
    public ExternalServiceId GetServiceId() { return ExternalServices.BuiltInExternalServices.DirectContext3DService; }
    public string GetSourceId() { return string.Empty; }
    public string GetVendorId() { return "CYNORIXTEMP"; }
    public bool UseInTransparentPass(View dBView) { return false; }
    public bool UsesHandles() { return false; }

    /// <summary>
    /// Does nothing when no callback is set.
    /// </summary>
    public void RenderScene(View dBView, DisplayStyle displayStyle)
    {
        this.RenderCallback?.Invoke();
    }
}
