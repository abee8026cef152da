/*
 * Registers with the DirectContext3D external service but draws nothing. It serves only the one
 * active view of its document and uses RenderScene as a hook that reports when that view's
 * transform changes. The server id, name, vendor id and description come from encoded constants,
 * while the application and source ids are empty.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class TopoDirectContextServer : DirectContextBase, IDirectContext3DServer, IExternalServer
{
    private readonly Guid _ServerId;
    private Document _Document;
    private bool _IsActive;
    private UIView _UiView;
    private Transform _LastTransform;
    private Action<UIView, Transform> _TransformChanged;
    private IList<ViewType> _SupportedViewTypes = new List<ViewType>() { ViewType.Elevation, ViewType.Section, ViewType.FloorPlan, ViewType.ThreeD };

    public TopoDirectContextServer()
    {
        _ServerId = new Guid(ConstantDecoder.Decode(609445031));
        _IsActive = false;
    }

    public Guid GetServerId()
    {
        return _ServerId;
    }

    public ExternalServiceId GetServiceId()
    {
        return ExternalServices.BuiltInExternalServices.DirectContext3DService;
    }

    public string GetName()
    {
        return ConstantDecoder.Decode(609445112);
    }

    public string GetVendorId()
    {
        return ConstantDecoder.Decode(609441147);
    }

    public string GetDescription()
    {
        return ConstantDecoder.Decode(609444865);
    }

    /// <summary>
    /// Returns true only when every check passes: the server is active, it is bound to a document,
    /// the view belongs to that document, the view is the one held in _UiView, and the view type is
    /// supported.
    /// </summary>
    public bool CanExecute(View view)
    {
        if (!_IsActive)
        {
            return false;
        }
        if (_Document == null)
        {
            return false;
        }
        if (!view.Document.Equals(_Document))
        {
            return false;
        }
        if (!_UiView.ViewId.Equals(view.Id))
        {
            return false;
        }
        return IsViewSupported(view);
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

    /// <summary>
    /// Returning null gives Revit no bounds for this server's graphics.
    /// </summary>
    public Outline GetBoundingBox(View view)
    {
        return null;
    }

    public bool UseInTransparentPass(View view)
    {
        return false;
    }

    public void RenderScene(View view, DisplayStyle displayStyle)
    {
        if (!_IsActive)
        {
            return;
        }
        if (!view.Id.Equals(_UiView.ViewId))
        {
            return;
        }
        // The view's transform is compared with the one seen on the previous render call.
        Transform transform = GetViewTransform(view);
        // Repeated calls with an unchanged transform are dropped, so _TransformChanged fires only
        // when the transform differs. On the first call, the comparison is made against
        // _LastTransform while it is still null.
        if (IsSameTransform(_LastTransform, transform))
        {
            return;
        }
        _LastTransform = transform;
        _TransformChanged?.Invoke(_UiView, transform);
    }
}
