/*
 * Registers as a DirectContext3D server, but draws nothing: it uses Revit's render callbacks only
 * to detect camera changes in one chosen UI view. CanExecute lets Revit call it only while it is
 * activated for a document, for the view set by SetActiveUIView, and only for floor plan, 3D,
 * ceiling plan or rendering views. RenderScene builds a transform from the view's right and up
 * directions and its first zoom corner. It raises ViewOrientationChanged only when this transform
 * differs from the one reported last. Register joins the service once, Activate and
 * SetActiveUIView choose what is tracked, and Deactivate stops the events.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.ViewWasRenderedManagerNS
{
    class ViewOrientationChangedManager : IViewOrientationChangedManager, IDirectContext3DServer
    {
        readonly Guid _guid;
        Document _doc;
        bool _isActive;
        IList<ViewType> _allowedViewTypes;
        UIView _activeUIView;
        /// <summary>
        /// The last transform that was reported. It is null at first, so the first qualifying
        /// render always raises the event.
        /// </summary>
        Transform _previousTransform;

        public ViewOrientationChangedManager()
        {
            _allowedViewTypes = new List<ViewType>()
            {
                ViewType.FloorPlan,
                ViewType.ThreeD,
                ViewType.CeilingPlan,
                ViewType.Rendering
            };
            _guid = new Guid("6C1228CD-D14D-4E90-B777-750E8FC494DD");
            _isActive = true;
        }

        public Guid GetServerId()
        {
            return _guid;
        }

        public ExternalServiceId GetServiceId()
        {
            return ExternalServices.BuiltInExternalServices.DirectContext3DService;
        }

        public string GetName()
        {
            return "Renderer";
        }

        public string GetVendorId()
        {
            return "SOLNOMEX";
        }

        public string GetDescription()
        {
            return "Render";
        }

        /// <summary>
        /// Это проерка для вьюПорта
        /// </summary>
        public bool CanExecute(View dBView)
        {
            if (!_isActive)
                return false;

            if (_doc is null)
                return false;

            if (!dBView.Document.Equals(_doc))
                return false;

            // Revit asks about every open view, so views other than the tracked UI view are
            // refused here.
            if (!_activeUIView.ViewId.Equals(dBView.Id))
                return false;

            return this.IsSuitableView(dBView);
        }

        bool IsSuitableView(View dBView)
        {
            return _allowedViewTypes.Contains(dBView.ViewType);
        }

        public string GetApplicationId()
        {
            return String.Empty;
        }

        public string GetSourceId()
        {
            return String.Empty;
        }

        public bool UsesHandles()
        {
            return true;
        }

        public Outline GetBoundingBox(View dBView)
        {
            return null;
        }

        public bool UseInTransparentPass(View dBView)
        {
            return true;
        }

        public void RenderScene(View view, DisplayStyle displayStyle)
        {
            if (!_isActive)
                return;

            if (!view.Id.Equals(_activeUIView.ViewId))
                return;

            var transform = CalculateTransform(view);
            // A redraw with an unchanged camera is dropped, so subscribers hear only real pan,
            // zoom or rotation changes.
            if (AreSameTransform(_previousTransform, transform)) 
                return;

            // The new transform is stored before the event is raised, so it becomes the baseline
            // for the next redraw.
            _previousTransform = transform;

            ViewOrientationChanged?.Invoke(_activeUIView, transform);
        }

        bool AreSameTransform(Transform previousTransform, Transform transform)
        {
            if (previousTransform is null || transform is null)
                return false;

            // Every vector must move less than 0.00001 feet. An origin shift of 0.00002 counts as
            // a change; a shift of 0.000005 does not.
            return 
                previousTransform.Origin.DistanceTo(transform.Origin) < 0.00001 &&
                previousTransform.BasisX.DistanceTo(transform.BasisX) < 0.00001 &&
                previousTransform.BasisY.DistanceTo(transform.BasisY) < 0.00001 &&
                previousTransform.BasisZ.DistanceTo(transform.BasisZ) < 0.00001;
        }

        Transform CalculateTransform(View view)
        {
            var transform = Transform.Identity;
            transform.BasisX = view.RightDirection.Normalize();
            transform.BasisY = view.UpDirection.Normalize();
            // Right crossed with up gives the axis pointing out of the screen, which completes a
            // right-handed frame.
            transform.BasisZ = transform.BasisX.
                CrossProduct(transform.BasisY).Normalize();
            // GetZoomCorners returns the lower-left and upper-right corners of the visible area in
            // model coordinates. The lower-left corner becomes the origin.
            transform.Origin = _activeUIView.
                GetZoomCorners()[0];
            return transform;
        }

        public void Register()
        {
            if (ExternalServiceRegistry
                    .GetService(ExternalServices.BuiltInExternalServices.DirectContext3DService)
                    is not MultiServerService multiServerService)
                return;

            var activeServers = multiServerService
                .GetActiveServerIds();

            // The already active server IDs are kept and this one is added, so other add-ins'
            // servers stay active. The server must be added before it can be listed as active.
            activeServers.Add(GetServerId());
            multiServerService.AddServer(this);
            multiServerService.SetActiveServers(activeServers);
        }

        public void Activate(Document doc)
        {
            // Setting the document is what lets CanExecute pass, because _isActive is already true
            // from the constructor.
            _doc = doc;
            _isActive = true;
        }

        public void Deactivate()
        {
            _isActive = false;
            _doc = null;
        }

        public void SetActiveUIView(UIView uiView)
        {
            _activeUIView = uiView;
        }

        /// <summary>
        /// В параметрах трансформ относится к viewPort порту вью
        /// </summary>
        public event Action<UIView, Transform> ViewOrientationChanged;
    }
}
