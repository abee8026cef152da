using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;

using Autodesk.Revit.UI;
using MeshProcessing.CGAL;

namespace MeshProcessing.Entities.DirectContextVisualisatorNS
{
    /// <summary>
    /// A direct-context server that draws the triangulation's triangles (half transparent) and its
    /// edges in the model views while the session runs.
    /// </summary>
    internal sealed class DirectContextVisualisator : IDirectContextVisualisator, IDirectContext3DServer
    {
        /// <summary>
        /// The most vertices one buffer holds.
        /// </summary>
        private const int PointsCountPerSet = 10000;

        private readonly Guid _guid = new Guid("4C1B6E1E-2A0B-4E55-9C3F-6D1B7E0A9F21");
        private readonly IList<ViewType> _allowedViewTypes = new List<ViewType> { ViewType.ThreeD, ViewType.FloorPlan, ViewType.CeilingPlan };
        private UIDocument _uiDoc;
        private MultiCachedBuffer _triangles;
        private MultiCachedBuffer _edges;

        public void Start(UIDocument uiDocument)
        {
            _uiDoc = uiDocument;
            _triangles = null;
            _edges = null;
            if (ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.DirectContext3DService) is not MultiServerService service) return;
            service.AddServer(this);
            var activeServerIds = service.GetActiveServerIds();
            activeServerIds.Add(GetServerId());
            service.SetActiveServers(activeServerIds);
        }

        public void Stop()
        {
            _triangles = null;
            _edges = null;
            if (ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.DirectContext3DService) is not MultiServerService service) return;
            if (!service.GetActiveServerIds().Contains(GetServerId())) return;
            service.SetActiveServers(service.GetActiveServerIds().Where(id => id != GetServerId()).ToList());
            service.RemoveServer(GetServerId());
            _uiDoc?.RefreshActiveView();
        }

        public void SetBuffersFromTriangulation(ConstrainedDelaunayTriangulation triangulation)
        {
            var points = triangulation.GetVertices();
            var index = points.Select((p, i) => (p, i)).ToDictionary(x => x.p.XyzToPoint2d(), x => x.i);
            var vertices = points.Select(p => (Vertex)new VertexPosition(p)).ToList();

            var corners = triangulation.GetTriangles().Select(t => new[] { index[t.A], index[t.B], index[t.C] }).ToList();
            var triangles = corners.Select(t => (IndexPrimitive)new IndexTriangle(t[0], t[1], t[2])).ToList();
            // Each edge once, though the two triangles beside it both name it.
            var edges = corners.SelectMany(t => new[] { (t[0], t[1]), (t[1], t[2]), (t[2], t[0]) })
                .Select(e => e.Item1 < e.Item2 ? e : (e.Item2, e.Item1))
                .Distinct()
                .Select(e => (IndexPrimitive)new IndexLine(e.Item1, e.Item2))
                .ToList();

            _triangles = new MultiCachedBuffer(new VisualisationData(vertices, triangles).SplitData(PointsCountPerSet), true, new Color(0, 160, 80), 0.5);
            _edges = new MultiCachedBuffer(new VisualisationData(vertices, edges).SplitData(PointsCountPerSet), false, new Color(0, 0, 0), null);
        }

        public Guid GetServerId() => _guid;

        public ExternalServiceId GetServiceId() => ExternalServices.BuiltInExternalServices.DirectContext3DService;

        public string GetName() => "Mesh processing DirectContext 3D";

        public string GetVendorId() => "EvbeTro";

        public string GetDescription() => "Draws the edited triangulation";

        public bool CanExecute(View dBView) => _uiDoc != null && dBView.Document == _uiDoc.Document && _allowedViewTypes.Contains(dBView.ViewType);

        public string GetApplicationId() => string.Empty;

        public string GetSourceId() => string.Empty;

        public bool UsesHandles() => false;

        public Outline GetBoundingBox(View dBView) => _triangles?.GetOutline();

        public bool UseInTransparentPass(View dBView) => true;

        public void RenderScene(View dBView, DisplayStyle displayStyle)
        {
            _triangles?.FlushBuffers();
            _edges?.FlushBuffers();
        }
    }
}
