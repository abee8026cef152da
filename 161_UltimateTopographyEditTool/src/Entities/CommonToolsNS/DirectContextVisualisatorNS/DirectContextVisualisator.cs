/*
 * Draws the tool's temporary graphics by acting as a DirectContext3D server. Start registers this
 * object with Revit's DirectContext3D service and adds it to the active servers. Revit then calls
 * CanExecute, GetBoundingBox and RenderScene on it while drawing views. RenderScene flushes the
 * buffers that the visualisation manager holds for each view, and RecalculateOutline sets the
 * bounding box Revit uses for them. Stop clears all buffers, unregisters the server and refreshes
 * the view, and it depends on Start having set the UI document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;
using static Autodesk.Revit.DB.ExternalService.ExternalServices;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DirectContextVisualisatorNS
{
    internal class DirectContextVisualisator(IVisualisationManager visualisationManager) :
        IDirectContextVisualisator, IDirectContext3DServer
    {
        private readonly IVisualisationManager _visualisationManager = visualisationManager;
        /// <summary>
        /// This fixed id identifies the server in the service's active list, and both Start and
        /// Stop look it up through GetServerId.
        /// </summary>
        private readonly Guid _guid = new("7755C3E3-C2AC-11D3-81F2-004095120B78");
        private Document _document;
        private Outline _outLine;
        private UIDocument _uiDoc;
        private readonly IList<ViewType> _allowedViewTypes =
            [ViewType.DrawingSheet, ViewType.ThreeD, ViewType.FloorPlan, ViewType.CeilingPlan];

        public void Start(UIDocument uiDocument)
        {
            _uiDoc = uiDocument;
            _document = _uiDoc.Document;
            // The outline is null until RecalculateOutline runs, so GetBoundingBox returns null up
            // to that point.
            _outLine = null;

            // If the service is not a multi-server service, Start returns without registering
            // anything.
            if (ExternalServiceRegistry.GetService(BuiltInExternalServices.DirectContext3DService) is not MultiServerService externalDirectContext3DService) return;
            // The existing active ids are extended rather than replaced, so other servers stay
            // active.
            externalDirectContext3DService.AddServer(this);
            //get a list of the current active servers
            var activeServerIds = externalDirectContext3DService.GetActiveServerIds();
            //add our server id to the list
            activeServerIds.Add(GetServerId());
            //set the new list to active
            externalDirectContext3DService.SetActiveServers(activeServerIds);
        }

        public void Stop()
        {
            // Buffers are cleared before the service checks, so the data is reset even when the
            // server was never registered.
            ResetAllBufersAndData();
            if (ExternalServiceRegistry.GetService(BuiltInExternalServices.DirectContext3DService) is not MultiServerService externalDirectContext3DService) return;
            // Removal and the view refresh happen only when this server is in the active list.
            if (!externalDirectContext3DService.GetActiveServerIds().Any(x => x.Equals(GetServerId()))) return;

            externalDirectContext3DService.RemoveServer(GetServerId());
            _uiDoc.RefreshActiveView();
        }

        private void ResetAllBufersAndData()
        {
            // Each BufferType value is reset one at a time, and ClearEverything then runs on the
            // manager.
            var bufferTypes = Enum.GetValues(typeof(BufferType)).Cast<BufferType>().ToList();
            foreach (var type in bufferTypes)
                _visualisationManager.ResetData(type);

            _visualisationManager.ClearEverything();
        }

        public Guid GetServerId() => _guid;

        public ExternalServiceId GetServiceId() => BuiltInExternalServices.DirectContext3DService;

        public string GetName() => "Ultimate Tolography Edit Tool DirectContext 3D";

        public string GetVendorId() => "EvbeTro";

        public string GetDescription() => "Offers drawing funcionality";

        public bool CanExecute(View dBView)
        {
            // Drawing is allowed only in a valid view of the document captured in Start whose type
            // is one of the four allowed types.
            if (!dBView.IsValidObject) return false;

            return dBView.Document.Equals(_document) && IsSuitableView(dBView);
        }

        private bool IsSuitableView(View dBView) => _allowedViewTypes.Contains(dBView.ViewType);

        public string GetApplicationId() => string.Empty;

        public string GetSourceId() => string.Empty;

        public bool UsesHandles() => true;

        public Outline GetBoundingBox(View dBView) => _outLine;

        public bool UseInTransparentPass(View dBView) => true;

        public void RecalculateOutline(IList<XYZ> points)
        {
            // An empty list leaves the previous outline in place.
            if (!points.Any()) return;

            // Each axis is padded by 20 units. For example, the points (0,0,0) and (10,5,2) give
            // min (-20,-20,-20) and max (30,25,22).
            var x = points.Min(s => s.X) - 20;
            var y = points.Min(s => s.Y) - 20;
            var z = points.Min(s => s.Z) - 20;

            var xMax = points.Max(s => s.X) + 20;
            var yMax = points.Max(s => s.Y) + 20;
            var zMax = points.Max(s => s.Z) + 20;

            var min = new XYZ(x, y, z);
            var max = new XYZ(xMax, yMax, zMax);

            _outLine = new(min, max);
        }

        public void RenderScene(View dBView, DisplayStyle displayStyle)
        {
            // A view that is no longer valid is skipped without drawing.
            if (!dBView.IsValidObject) return;

            var bufer = _visualisationManager.GetBuffers(dBView);
            foreach (var multiCachedBuffer in bufer)
            {
                // Null buffer entries are skipped, and every other buffer flushes its own
                // geometry.
                if (multiCachedBuffer is null) continue;
                multiCachedBuffer.FlushBuffers();
            }
        }
    }
}
