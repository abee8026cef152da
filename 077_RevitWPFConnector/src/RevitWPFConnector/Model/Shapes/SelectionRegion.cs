/*
 * Draws an in-progress selection polygon as a closed outline with an optional filled mesh.
 * AddPoint stores fixed vertices, and Update previews them together with one extra trailing point
 * that it does not keep. Each Update call rebuilds the line geometry and, when FillFaces is set,
 * ear-cuts a mesh. GetShapeElements wraps both models in a new group, but the models themselves
 * are reused, so later Update calls change a group that was already returned.
 */
using Autodesk.Revit.DB;
using HelixToolkit.Wpf.SharpDX;
using Point3D_Collection = HelixToolkit.Wpf.SharpDX.Vector3Collection;
using Color4 = SharpDX.Color4;
using PolygonEarCutting = RevitWPFConnector.Geometry.Triangulation.PolygonEarCutting.PolygonEarCuttingManager;
using Point3D = SharpDX.Vector3;
using RevitWPFConnector.Common.Extensions;
using System.Collections.Generic;
using System.Linq;
using RevitWPFConnector.Model.Common;

namespace RevitWPFConnector.Model.Shapes
{
    public class SelectionRegion : RevitWPFConnectorShape
    {
        private SelectionRegionOptions _options;
        private List<Point3D> _points = new List<Point3D>();

        /// <summary>
        /// Hit testing is off on both models, so the preview is ignored by picks.
        /// </summary>
        private LineGeometryModel3D _lineGeometryModel3D = new LineGeometryModel3D()
        {
            IsHitTestVisible = false
        };

        private MeshGeometryModel3D _meshGeometryModel3D = new MeshGeometryModel3D()
        {
            IsHitTestVisible = false
        };

        public SelectionRegion(SelectionRegionOptions options = null)
        {
            _options = options ?? new SelectionRegionOptions();
        }

        /// <summary>
        /// A new group is built on each call, and the mesh is added only when FillFaces is set, so
        /// changing that option needs another call.
        /// </summary>
        public override GroupModel3D GetShapeElements()
        {
            ApplyOptions();

            var group = new GroupModel3D();
            group.Children.Add(_lineGeometryModel3D);

            if (_options.FillFaces)
            {
                group.Children.Add(_meshGeometryModel3D);
            }

            GroupModel = group;
            return group;
        }

        private void ApplyOptions()
        {
            _lineGeometryModel3D.Color = _options.LineColor;
            _lineGeometryModel3D.Thickness = _options.LineThickness;
            _lineGeometryModel3D.IsHitTestVisible = false;

            if (_options.FillFaces)
            {
                _meshGeometryModel3D.Material = new DiffuseMaterial
                { 
                    DiffuseColor = _options.FaceColor 
                };
            }
        }

        /// <summary>
        /// The passed point goes only into a copy of the stored points, so each call with a new
        /// cursor position replaces the previous preview instead of adding to it.
        /// </summary>
        public void Update(XYZ point)
        {
            var newPoint = point.ToVector3();
            var points = _points.Select(x => new Point3D(x.X, x.Y, x.Z)).ToList();
            points.Add(newPoint);

            // Build line indices: 0-1-2-...-0
            var indices = new List<int>();
            // Each vertex connects to the next one and the last connects back to 0; with 3 points
            // the indices are 0,1, 1,2, 2,0, and a single point gives 0,0.
            for (int i = 0; i < points.Count; i++)
            {
                int next = i.Equals(points.Count - 1) ? 0 : i + 1;
                indices.Add(i);
                indices.Add(next);
            }
            var lineGeometry = new LineGeometry3D()
            {
                Positions = new Point3D_Collection(points),
                Indices = new IntCollection(indices)
            };
            _lineGeometryModel3D.Geometry = lineGeometry;

            // Remove duplicate vertices
            points = points.DistinctXY(3);

            // A minimum of 3 points are required to generate a mesh.
            if (_options.FillFaces && points.Count >= 3)
            {
                // Use custom triangulation
                var triangulationManager = new PolygonEarCutting(points);
                // Triangulate yields groups of indices that are flattened into one list. These
                // indices refer to the deduplicated points, so the mesh uses those points rather
                // than the outline's list. An empty result leaves the previous mesh in place.
                var triangles_index = triangulationManager.Triangulate();

                // Stop if no polygon triangles were produced
                if (!triangles_index.Any())
                    return;

                // Update mesh geometry
                _meshGeometryModel3D.Geometry = new MeshGeometry3D
                {
                    Positions = new Point3D_Collection(points),
                    Indices = new IntCollection(triangles_index.SelectMany(x => x))
                };
            }
        }

        /// <summary>
        /// Adds a vertex permanently; the outline shows it only after the next Update call.
        /// </summary>
        public void AddPoint(XYZ point)
        {
            _points.Add(point.ToVector3());
        }
    }
}
