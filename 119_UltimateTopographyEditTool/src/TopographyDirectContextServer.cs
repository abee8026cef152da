/*
 * Registers an instance as a DirectContext3D server with Revit's multi-server service for one
 * document, and answers the service's queries about identity, applicable views and bounds.
 * Activate stores the document, clears the bounding box, adds the server and appends its id to the
 * active set. Deactivate removes the server only when its id is active, then refreshes the view.
 * UpdateBoundingBox sets the outline reported to Revit from a point list. CanExecute accepts only
 * valid views of the stored document whose type is elevation, section, floor plan or 3D.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using Document = Autodesk.Revit.DB.Document;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyDirectContextServer : IDocumentHandler, IDirectContext3DServer, IExternalServer
{
    private readonly Guid _serverId;
    private Document _document;
    private Outline _boundingBox;
    private UIDocument _uiDocument;

    private readonly IList<ViewType> _supportedViewTypes = new List<ViewType>
    {
        ViewType.Elevation,
        ViewType.Section,
        ViewType.FloorPlan,
        ViewType.ThreeD
    };

    public TopographyDirectContextServer()
    {
        // A fresh id per instance keeps two instances distinct in the service; the id stays fixed
        // for the object's lifetime.
        _serverId = Guid.NewGuid();
    }

    public void Activate(UIDocument uiDocument)
    {
        _uiDocument = uiDocument;
        _document = _uiDocument.Document;
        // After activation GetBoundingBox returns null until UpdateBoundingBox receives at least
        // one point.
        _boundingBox = null;
        var service = ExternalServiceRegistry.GetService(
            ExternalServices.BuiltInExternalServices.DirectContext3DService) as MultiServerService;
        // If the service is not a multi-server service, activation silently does nothing and the
        // server is never registered.
        if (service == null) return;

        // The active ids are read before adding and then extended, so servers already active stay
        // active alongside this one.
        var activeServerIds = service.GetActiveServerIds();
        service.AddServer(this);
        activeServerIds.Add(GetServerId());
        service.SetActiveServers(activeServerIds);
    }

    public void Deactivate()
    {
        EnumerateBufferTypes();
        var service = ExternalServiceRegistry.GetService(
            ExternalServices.BuiltInExternalServices.DirectContext3DService) as MultiServerService;
        if (service == null) return;
        // When this server is not active, for example because Activate never registered it,
        // Deactivate returns without removing or refreshing.
        if (!service.GetActiveServerIds().Any(IsThisServer)) return;

        service.RemoveServer(GetServerId());
        // The active view is refreshed so Revit redraws it after the server is removed.
        _uiDocument.RefreshActiveView();
    }

    private void EnumerateBufferTypes()
    {
        Enum.GetValues(typeof(BufferType)).Cast<BufferType>().ToList();
    }

    public Guid GetServerId()
    {
        return _serverId;
    }

    public ExternalServiceId GetServiceId()
    {
        return ExternalServices.BuiltInExternalServices.DirectContext3DService;
    }

    public string GetName()
    {
        return StringResolver.Lookup2(-1193619718);
    }

    public string GetVendorId()
    {
        return StringResolver.Lookup2(-1193619779);
    }

    public string GetDescription()
    {
        return StringResolver.Lookup2(-1193619830);
    }

    public bool CanExecute(View view)
    {
        if (!view.IsValidObject) return false;
        // Views of other open documents are refused even when their type is supported.
        if (!view.Document.Equals(_document)) return false;
        return IsSupportedViewType(view);
    }

    private bool IsSupportedViewType(View view)
    {
        return _supportedViewTypes.Contains(view.ViewType);
    }

    public string GetApplicationId()
    {
        return string.Empty;
    }

    public string GetSourceId()
    {
        return string.Empty;
    }

    public bool UsesHandles()
    {
        return false;
    }

    public Outline GetBoundingBox(View view)
    {
        return _boundingBox;
    }

    public bool UseInTransparentPass(View view)
    {
        // Returning true asks Revit to call the server in the transparent pass as well.
        return true;
    }

    public void UpdateBoundingBox(IList<XYZ> points)
    {
        // An empty list leaves the previous box in place, which may still be null.
        if (!points.Any()) return;

        // Each bound is padded by 0.001, so coplanar points still give a box with thickness;
        // points all at Z 5 give Z from 4.999 to 5.001.
        var minX = points.Min(p => p.X) - 0.001;
        var minY = points.Min(p => p.Y) - 0.001;
        var minZ = points.Min(p => p.Z) - 0.001;
        var maxX = points.Max(p => p.X) + 0.001;
        var maxY = points.Max(p => p.Y) + 0.001;
        var maxZ = points.Max(p => p.Z) + 0.001;
        var minPoint = new XYZ(minX, minY, minZ);
        var maxPoint = new XYZ(maxX, maxY, maxZ);
        _boundingBox = new Outline(minPoint, maxPoint);
    }

    public void RenderScene(View view, DisplayStyle displayStyle)
    {
        if (!view.IsValidObject) return;
    }

    private bool IsThisServer(Guid id)
    {
        return id.Equals(GetServerId());
    }
}
