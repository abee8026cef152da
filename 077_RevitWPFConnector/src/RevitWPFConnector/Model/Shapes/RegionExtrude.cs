/*
 * Builds an editable prism: an outline of Revit points is converted to graphics space and extruded
 * between a base and a top elevation. The prism is drawn as a wireframe and, optionally, as a
 * filled mesh. The bounding box is the shared state: its Z range sets the prism's height, and
 * every rebuild of the geometry reads it. Two arrow handles sit at the bottom and top centres;
 * dragging them changes that Z range through the viewport mouse events. Camera changes show or
 * hide the handles and rotate their billboards. GetResult turns the current shape back into a
 * Revit extrusion solid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HelixToolkit.Wpf.SharpDX;
using SharpDX.Direct3D11;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using HelixToolkit.Wpf.SharpDX.Model;
using System.Windows.Media.Media3D;
using Vector3 = SharpDX.Vector3;
using BoundingBox = SharpDX.BoundingBox;
using Vector3D = System.Windows.Media.Media3D.Vector3D;
using MeshGeometry3D = HelixToolkit.Wpf.SharpDX.MeshGeometry3D;
using DiffuseMaterial = HelixToolkit.Wpf.SharpDX.DiffuseMaterial;
using RevitWPFConnector.Common.UITools;
using RevitWPFConnector.Model.Common.Templates;
using System.Windows.Input;
using PolygonEarCuttingManager = RevitWPFConnector.Geometry.Triangulation.PolygonEarCutting.PolygonEarCuttingManager;
using RevitWPFConnector.Application.Revit;
using RevitWPFConnector.Geometry.Triangulation.PolygonEarCutting;
using RevitWPFConnector.Model.Common;
using HandleArrow = RevitWPFConnector.Model.Common.HandleArrow;
using RevitWPFConnector.Common.Extensions;
using TranslateTransform3D = System.Windows.Media.Media3D.TranslateTransform3D;
using Transform3DGroup = System.Windows.Media.Media3D.Transform3DGroup;
using RevitWPFConnector.Common.Data;
using System.Drawing;

namespace RevitWPFConnector.Model.Shapes
{
    /// <summary>
    /// Extrusion shape edited in a HelixToolkit viewport. Its XY outline stays fixed while handles
    /// change its bottom and top elevations.
    /// </summary>
    public class RegionExtrude : RevitWPFConnectorShape
    {
        private UIDocument uiDocument;
        /// <summary>
        /// Holds the current XY extent of the outline and the Z range from bottom to top.
        /// UpdateGeometry and GetResult take the prism's elevations from it.
        /// </summary>
        private BoundingBox boundingbox;
        private List<Vector3> points = new();
        private LineGeometryModel3D linesFrame = new()
        {
            IsHitTestVisible = false
        };
        MeshGeometryModel3D solid = new()
        {
            IsHitTestVisible = false,
            CullMode = CullMode.Back
        };
        RegionExtrudeOptions options;

        /// <summary>
        /// Tolerance for treating a look-direction component as ±1. For example, a component of
        /// 0.997 is within 0.005 of 1, so the matching handles are hidden.
        /// </summary>
        private float maxAngleDeviation = 0.005f;
        private List<Vector3> _hexagonOutline = new List<Vector3>();
        /// <summary>
        /// Each handle is paired with the face it controls. ManageMove and
        /// UpdateAllHandlePositionOnly use that pairing to decide which end of the Z range to
        /// change.
        /// </summary>
        private List<(HandleAlignment, HandleArrow)> handles = new();

        public RegionExtrude(UIDocument uidoc, IEnumerable<XYZ> region, double baseElevation, double height = 1, RegionExtrudeOptions options = null)
        {
            uiDocument = uidoc;
            // Outline points are converted to graphics space. baseElevation and height are used
            // below as Z values without any conversion. An empty region makes the Min/Max calls
            // below throw InvalidOperationException.
            _hexagonOutline = region.Select(p => ApplicationServices.Current.VertexRevitToGraphicsScaled(p)).ToList();
            this.options = options ?? new();
            // Find the bounding box around the vertices.
            Vector3 min;
            Vector3 max;

            var top = baseElevation + height;
            var minX = _hexagonOutline.Min(p => p.X);
            var maxX = _hexagonOutline.Max(p => p.X);
            var minY = _hexagonOutline.Min(p => p.Y);
            var maxY = _hexagonOutline.Max(p => p.Y);
            // For example, baseElevation 2 and height 3 give a box from Z=2 to Z=5 over the
            // outline's XY extent.
            boundingbox = new BoundingBox(new Vector3((float)minX, (float)minY, (float)baseElevation),
                                          new Vector3((float)maxX, (float)maxY, (float)top));

            // The centre of the box, used to place both handles at the middle of the outline's XY
            // extent.
            var r = (boundingbox.Minimum + boundingbox.Maximum) / 2;

            //Bottom
            min = r.Flat((float)baseElevation);
            handles.Add((HandleAlignment.Bottom, new HandleArrow(min,
                                  DragAxis.Z, new HandleArrowOptions
                                  {
                                      TransparentBrush = new SolidBrush(this.options.FaceColor.ToDrawingColor())
                                  })));
            //Top
            max = r.Flat((float)top);
            handles.Add((HandleAlignment.Top, new HandleArrow(max,
                        DragAxis.Z, new HandleArrowOptions
                        {
                            TransparentBrush = new SolidBrush(this.options.FaceColor.ToDrawingColor())
                        })));





            // Builds the initial wireframe and mesh from the bounding box just computed.
            UpdateGeometry();


        }

        /// <summary>
        /// Configures colours before building the group. The group holds the handles, then the
        /// wireframe, then the filled mesh only when FillFaces is set. The group is also stored in
        /// GroupModel.
        /// </summary>
        public override GroupModel3D GetShapeElements()
        {
            ConfigureShapeUI();
            var group = new GroupModel3D();
            handles.ForEach(x => group.Children.Add(x.Item2.Handle));
            group.Children.Add(linesFrame);
            if (options.FillFaces)
                group.Children.Add(solid);
            GroupModel = group;
            return group;
        }

        /// <summary>
        /// Applies line colour and thickness to the wireframe. A diffuse face material is created
        /// only when faces are filled.
        /// </summary>
        private void ConfigureShapeUI()
        {
            linesFrame.Color = options.LineColor;
            linesFrame.Thickness = options.LineThickness;
            linesFrame.IsHitTestVisible = false;
            if (options.FillFaces)
            {
                solid.Material = new DiffuseMaterial()
                {
                    DiffuseColor = options.FaceColor,
                };
            }
        }

        /// <summary>
        /// Rebuilds both meshes from the outline and the bounding box's current Z range. Positions
        /// are all bottom points, then all top points, so top vertex i has index i plus the outline
        /// count.
        /// </summary>
        public void UpdateGeometry()
        {

            var points_bottom = _hexagonOutline.Select(p => p.Flat(boundingbox.Minimum.Z)).ToList();

            var points_top = _hexagonOutline.Select(p => p.Flat(boundingbox.Maximum.Z)).ToList();


            var allPoints = new List<Vector3>();
            allPoints.AddRange(points_bottom);
            allPoints.AddRange(points_top);

            var lineIndices = new List<int>();
            // Bottom ring edges, closing the loop. With 4 points this gives the pairs (0,1),
            // (1,2), (2,3), (3,0).
            for (int i = 0; i < points_bottom.Count; i++)
            {
                var i2 = i.Equals(points_bottom.Count - 1) ? 0 : i + 1;
                lineIndices.Add(i);
                lineIndices.Add(i2);
            }

            // Top ring edges, offset by the bottom count. With 4 points this gives (4,5) through
            // (7,4).
            for (int i = 0; i < points_top.Count; i++)
            {
                var i2 = i.Equals(points_top.Count - 1) ? 0 : i + 1;
                lineIndices.Add(i + points_bottom.Count);
                lineIndices.Add(i2 + points_bottom.Count);


            }
            // Vertical edges join each bottom point to the point above it. Both rings come from
            // the same outline, so their counts are equal.
            for (int i = 0; i < points_bottom.Count; i++)
            {
                lineIndices.Add(i);
                lineIndices.Add(i + points_top.Count);

            }

            linesFrame.Geometry = new LineGeometry3D
            {
                Positions = new Vector3Collection(allPoints),
                Indices = new IntCollection(lineIndices)
            };
            if (options.FillFaces)
            {
                var indices = new List<int>();
                // Modificar para generar triángulos en las caras del extrudido
                for (int i = 0; i < points_bottom.Count; i++)
                {
                    // The modulo wraps the last side back to the first. With 4 points, i=3 gives
                    // the triangles (3,0,7) and (7,0,4).
                    int next = (i + 1) % points_bottom.Count;
                    
                    // Primer triángulo de la cara rectangular
                    indices.Add(i); // punto en capa inferior
                    indices.Add(next); // siguiente punto en capa inferior
                    indices.Add(i + points_bottom.Count); // mismo punto en capa superior
                    
                    // Segundo triángulo de la cara rectangular
                    indices.Add(i + points_bottom.Count); // mismo punto en capa superior
                    indices.Add(next); // siguiente punto en capa inferior
                    indices.Add(next + points_bottom.Count); // siguiente punto en capa superior
                }
                try
                {

                    // Caps are triangulated only from the bottom ring, and the same triangles are
                    // reused for the top by offsetting by the bottom count. The bottom cap's
                    // triangles are reversed so the two caps have opposite windings and both face
                    // away from the prism under back-face culling.
                    var earClipping = new PolygonEarCuttingManager(points_bottom);
                    var triangles = earClipping.Triangulate().ToList();
                    var earIndices = triangles.SelectMany(x => x);

                    // When triangulation yields no triangles, no caps are added and only the side
                    // faces remain. If triangulation throws, the catch below leaves the mesh with
                    // side faces only as well.
                    if (earIndices.Any())
                    {
                        indices.AddRange(triangles.SelectMany(x => Enumerable.Reverse(x)));
                        var lastIndices = earIndices.Select(x => x + points_bottom.Count);
                        indices.AddRange(lastIndices);
                    }

                }
                catch { }

                solid.Geometry = new MeshGeometry3D
                {
                    Positions = new Vector3Collection(allPoints),
                    Indices = new IntCollection(indices)
                };
            }
        }

        /// <summary>
        /// Creates a Revit solid by extruding the outline upward along Z from the bottom elevation
        /// by the box height. It returns null when fewer than 3 points remain after DistinctXY, or
        /// when any step throws.
        /// </summary>
        public Solid GetResult()
        {
            try
            {
                var bottom = boundingbox.Minimum.Z;
                var height = Math.Abs(boundingbox.Maximum.Z - bottom);
                // Every point is flattened to the bottom elevation before DistinctXY filters it,
                // so all curves of the loop lie in one horizontal plane.
                var pts = _hexagonOutline.Select(x => new Vector3(x.X, x.Y, (float)bottom)).DistinctXY(3).Select(p => p.XYZ()).ToList();
                if (pts.Count < 3) return null;
                var crvLoop = new CurveLoop();
                for (int i = 0; i < pts.Count; i++)
                {
                    var i2 = i.Equals(pts.Count - 1) ? 0 : i + 1;
                    // Consecutive points are joined by bound lines, and the last point is joined
                    // back to the first to close the loop.
                    crvLoop.Append(Line.CreateBound(pts[i], pts[i2]));
                }

                return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { crvLoop }, XYZ.BasisZ, height);
            }
            catch (Exception e)
            {

            }
            return null;
        }

        /// <summary>
        /// Applies a handle's dragged Z position to the matching end of the bounding box. The move
        /// is refused if it would leave the prism shorter than MinEdgeLength. For example, with the
        /// top at 10 and MinEdgeLength 1, dragging the bottom to 9.5 gives 0.5 &lt; 1 and is
        /// ignored.
        /// </summary>
        private void ManageMove(DraggableBillboardTextModel3D handle)
        {
            var handleArrow = handles.FirstOrDefault(x => x.Item2.Handle.Equals(handle));
            // FirstOrDefault on a tuple list returns a default tuple whose Item2 is null when no
            // handle matches.
            if (handleArrow.Item2 is null) return;

            switch (handleArrow.Item1)
            {
                case HandleAlignment.Bottom:
                    if (Math.Abs(boundingbox.Maximum.Z - handle.BoundsWithTransform.Center.Z) < options.MinEdgeLength) return;
                    UpdateGeometry(boundingbox.Minimum.Flat(handle.BoundsWithTransform.Center.Z), boundingbox.Maximum);
                    // Caps how far the bottom handle can be dragged upward, keeping at least
                    // MinEdgeLength below the current top.
                    handleArrow.Item2.Handle.MaxZ = boundingbox.Maximum.Z - options.MinEdgeLength;
                    break;
                case HandleAlignment.Top:
                    if (Math.Abs(handle.BoundsWithTransform.Center.Z - boundingbox.Minimum.Z) < options.MinEdgeLength) return;
                    UpdateGeometry(boundingbox.Minimum, boundingbox.Maximum.Flat(handle.BoundsWithTransform.Center.Z));
                    // Sets the lowest Z the top handle can reach, MinEdgeLength above the current
                    // bottom.
                    handleArrow.Item2.Handle.MinZ = boundingbox.Minimum.Z + options.MinEdgeLength;
                    break;
                default:
                    break;
            }
        }



        /// <summary>
        /// Resizes the prism live while the left button is held over one of this shape's handles.
        /// When the event has no hit result, the first draggable billboard found at the mouse
        /// position is used instead. Handle positions are only realigned on mouse up.
        /// </summary>
        public override void ViewportMouseMove3D(object sender, System.Windows.RoutedEventArgs args)
        {
            Viewport3DX viewport = sender as Viewport3DX;
            MouseMove3DEventArgs args3d = args as MouseMove3DEventArgs;

            DraggableBillboardTextModel3D handle = null;
            if (args3d is null ||
                args3d.HitTestResult is null ||
                args3d.HitTestResult.ModelHit is null)
            {
                var hits = viewport.FindHits(args3d.Position);
                if (!hits.Any(x => x.ModelHit is DraggableBillboardTextModel3D)) return;
                handle = hits.FirstOrDefault(x => x.ModelHit is DraggableBillboardTextModel3D).ModelHit as DraggableBillboardTextModel3D;
                if (handle is null) return;
            }
            else
                handle = args3d.HitTestResult.ModelHit as DraggableBillboardTextModel3D;

            if (handle is null) return;


            if (WinAPIUtils.IsLeftMouseButtonPressed())
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.SizeNS;
                // Handles that belong to other shapes are ignored.
                if (!handles.Any(x => x.Item2.Handle.Equals(handle))) return;
                ManageMove(handle);
                UpdateGeometry();
            }
        }
        /// <summary>
        /// Only replaces the bounding box, using the per-axis minimum and maximum of the two
        /// corners so their order does not matter. Callers rebuild the meshes afterwards with
        /// UpdateGeometry().
        /// </summary>
        private void UpdateGeometry(Vector3 p1, Vector3 p2)
        {
            var x = p1.X < p2.X ? p1.X : p2.X;
            var y = p1.Y < p2.Y ? p1.Y : p2.Y;
            var z = p1.Z < p2.Z ? p1.Z : p2.Z;

            var x2 = p1.X > p2.X ? p1.X : p2.X;
            var y2 = p1.Y > p2.Y ? p1.Y : p2.Y;
            var z2 = p1.Z > p2.Z ? p1.Z : p2.Z;

            boundingbox = new BoundingBox(new Vector3(x, y, z), new Vector3(x2, y2, z2));

        }

        /// <summary>
        /// Ends a drag: it applies the final handle position, rebuilds the meshes, then moves both
        /// handles back to the new bottom and top centres. It acts only when the hit model is a
        /// draggable billboard.
        /// </summary>
        public override void ViewportMouseUp3D(object sender, System.Windows.RoutedEventArgs args)
        {
            Viewport3DX viewport = sender as Viewport3DX;

            MouseUp3DEventArgs args3d = args as MouseUp3DEventArgs;
            if (args3d is null || args3d.HitTestResult is null ||
                !(args3d.HitTestResult.ModelHit is DraggableBillboardTextModel3D)) return;



            DraggableBillboardTextModel3D handle = null;


            if (args3d.HitTestResult is null ||
                args3d.HitTestResult.ModelHit is null)
            {
                var hits = viewport.FindHits(args3d.Position);
                if (!hits.Any(x => x.ModelHit is DraggableBillboardTextModel3D)) return;
                handle = hits.FirstOrDefault(x => x.ModelHit is DraggableBillboardTextModel3D).ModelHit as DraggableBillboardTextModel3D;
                if (handle is null) return;
            }
            else
                handle = args3d.HitTestResult.ModelHit as DraggableBillboardTextModel3D;

            if (handle is null) return;

            ManageMove(handle);
            UpdateGeometry();
            UpdateAllHandlePositionOnly();

        }



        /// <summary>
        /// Moves each Bottom or Top handle to the box centre at its elevation; other alignments are
        /// skipped. The existing transform is kept, and a translation by the remaining offset is
        /// appended after it.
        /// </summary>
        void UpdateAllHandlePositionOnly()
        {
            var center = (boundingbox.Minimum + boundingbox.Maximum) / 2;
            foreach (var (alignment, arrow) in handles)
            {
                var newPos = new Vector3();
                switch (alignment)
                {
                    case HandleAlignment.Bottom:
                        newPos = center.Flat(boundingbox.Minimum.Z);
                        break;

                    case HandleAlignment.Top:
                        newPos = center.Flat(boundingbox.Maximum.Z);
                        break;

                    default:
                        continue;
                }
                // The offset is measured from the handle's transformed centre, so appending this
                // translation lands it exactly on newPos.
                var dif = newPos - arrow.Handle.BoundsWithTransform.Center;

                var transform3DGroup = new Transform3DGroup();
                if (arrow.Handle.Transform is not null)
                    transform3DGroup.Children.Add(arrow.Handle.Transform);
                transform3DGroup.Children.Add(new TranslateTransform3D(dif.ToVector3D()));
                arrow.Handle.Transform = transform3DGroup;


            }
        }

        /// <summary>
        /// Recomputes handle visibility and billboard angles for the new camera. Nothing happens
        /// when the sender is not a Viewport3DX.
        /// </summary>
        public override void ViewportCameraChanged(object sender, System.Windows.RoutedEventArgs args)
        {
            Viewport3DX viewport = sender as Viewport3DX;
            if (viewport is null) return;

            UpdateTextAngleTopBottom();
            UpdateTextAngleFrontBack();
            UpdateTextAngleRightLeft();

        }
        /// <summary>
        /// Hides the handles with the given alignments when the chosen component of the camera look
        /// direction is within maxAngleDeviation of 1 or -1. Otherwise it shows them. It returns
        /// the handles that were considered, so callers can rotate them.
        /// </summary>
        private IEnumerable<HandleArrow> VisibilityByAngle(Func<Vector3D, double> axisSelector, IEnumerable<HandleAlignment> allowedAlignmentsToChange)
        {
            var alignments = handles.Where(x => allowedAlignmentsToChange.Contains(x.Item1));
            var cameraAxis = axisSelector(Viewport.Camera.LookDirection);
            if (Math.Abs(1 - cameraAxis) <= maxAngleDeviation ||
                 Math.Abs(-1 - cameraAxis) <= maxAngleDeviation)
            {
                foreach (var handle in alignments)
                {
                    if (!handle.Item2.Handle.Visibility.Equals(System.Windows.Visibility.Hidden))
                        handle.Item2.Handle.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            else
            {
                foreach (var handle in alignments)
                {
                    if (!handle.Item2.Handle.Visibility.Equals(System.Windows.Visibility.Visible))
                        handle.Item2.Handle.Visibility = System.Windows.Visibility.Visible;
                }
            }
            return alignments.Select(x => x.Item2);
        }


        /// <summary>
        /// Takes the billboard angle from the camera's heading in the XY plane. When looking
        /// straight along Z, the angle comes from the Revit 3D view's up direction instead: π/2 if
        /// it lies along X, otherwise 0. For example, a look direction of (0, 0.707, -0.707) gives
        /// atan2(0.707, 0) = π/2.
        /// </summary>
        private void UpdateTextAngleTopBottom()
        {
            var lookDirection = Viewport.Camera.LookDirection;
            lookDirection.Normalize();
            var angle = 0f;


            // Rounding to 6 decimals lets a nearly vertical view count as exactly ±1.
            var cameraAxis = Math.Abs(Math.Round(lookDirection.Z, 6));
            if (cameraAxis.Equals(1))
            {
                if (uiDocument.ActiveGraphicalView is View3D view3D)
                {
                    cameraAxis = Math.Abs(Math.Round(view3D.GetOrientation().UpDirection.X, 6));
                    angle = cameraAxis.Equals(1) ? (float)Math.PI / 2 : 0;
                }
                else angle = 0;
            }
            else
                angle = (float)Math.Atan2(lookDirection.Y, lookDirection.X);

            // Only handles aligned Front or Back are updated by this loop.
            foreach (var arrow in VisibilityByAngle(x => x.Z, new[] { HandleAlignment.Front, HandleAlignment.Back }))
            {
                ((BillboardSingleImage3D)arrow.Handle.Geometry).Angle = angle;
            }
        }
        /// <summary>
        /// Works like the top/bottom case with the angle offset by a quarter turn. A look direction
        /// of (0.707, 0, -0.707) gives -atan2(0.707, 0) = -π/2. When looking straight along Z, the
        /// angle is 0 if the Revit up direction lies along X, and π/2 otherwise or in a non-3D
        /// view.
        /// </summary>
        private void UpdateTextAngleRightLeft()
        {
            var lookDirection = Viewport.Camera.LookDirection;
            lookDirection.Normalize();
            var angle = 0f;

            var cameraAxis = Math.Abs(Math.Round(lookDirection.Z, 6));
            if (cameraAxis.Equals(1))
            {
                if (uiDocument.ActiveGraphicalView is View3D view3D)
                {
                    cameraAxis = Math.Abs(Math.Round(view3D.GetOrientation().UpDirection.X, 6));
                    angle = cameraAxis.Equals(1) ? 0 : (float)Math.PI / 2;
                }
                else angle = (float)Math.PI / 2;
            }
            else
                angle = -(float)Math.Atan2(lookDirection.X, lookDirection.Y);
            // Only handles aligned Left or Right are updated by this loop.
            foreach (var arrow in VisibilityByAngle(x => x.Y, new[] { HandleAlignment.Left, HandleAlignment.Right }))
            {
                ((BillboardSingleImage3D)arrow.Handle.Geometry).Angle = angle;
            }

        }

        /// <summary>
        /// Bottom and Top handles are only shown or hidden, based on the look direction's X
        /// component; their billboard angles are left unchanged.
        /// </summary>
        private void UpdateTextAngleFrontBack()
        {
            VisibilityByAngle(x => x.X, new[] { HandleAlignment.Bottom, HandleAlignment.Top });
        }
    }
}
