/*
 * Draws an editable extruded prism in a Helix SharpDX viewport from a Revit region outline, and
 * turns it back into a Revit solid. The constructor stores the outline as points and derives a
 * bounding box spanning base to base plus height. It places a Z-dragging arrow handle at the
 * bottom and top face centers, then builds edge lines and optional face meshes. Mouse events move
 * the matching box face and rebuild the meshes; mouse up also moves the handles. Camera changes
 * toggle handle visibility. GetResult extrudes the outline over the box's current Z range.
 */
using Autodesk.Revit.DB;
using HelixToolkit.Wpf.SharpDX;
using RevitWPFConnector.Common.Data;
using RevitWPFConnector.Common.Extensions;
using RevitWPFConnector.Common.UITools;
using RevitWPFConnector.Geometry.Triangulation.PolygonEarCutting;
using RevitWPFConnector.Model.Common;
using RevitWPFConnector.Model.Common.Templates;
using SharpDX;
using SharpDX.Direct3D11;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using Autodesk.Revit.UI;
using DiffuseMaterial = HelixToolkit.Wpf.SharpDX.DiffuseMaterial;
using MeshGeometry3D = HelixToolkit.Wpf.SharpDX.MeshGeometry3D;

namespace RevitWPFConnector.Model.Shapes
{
    public class RegionExtrude : RevitWPFConnectorShape
    {
        /// <summary>
        /// Revit UI document; only its active graphical view is read, to orient handles when the
        /// camera looks straight up or down.
        /// </summary>
        private readonly UIDocument um;
        /// <summary>
        /// Current extent of the shape. X and Y come from the outline and stay fixed; Z spans
        /// bottom to top and is changed by dragging handles, so meshes and GetResult read heights
        /// here rather than from the constructor arguments.
        /// </summary>
        private BoundingBox boundingBox = new BoundingBox();
        private readonly RegionExtrudeOptions options;
        /// <summary>
        /// Outline points, replaced in the constructor and not changed afterwards; every later use
        /// passes them through Flat with a box Z.
        /// </summary>
        private readonly List<Vector3> pts = new List<Vector3>();

        // graphics
        private readonly LineGeometryModel3D lineGeometryModel = new LineGeometryModel3D { IsHitTestVisible = false };
        /// <summary>
        /// Culling is disabled so faces show from both sides whatever the triangle winding.
        /// </summary>
        private readonly MeshGeometryModel3D meshGeometryModel = new MeshGeometryModel3D { IsHitTestVisible = false, CullMode = CullMode.None }; // for surfaces to be functional in testing
        /// <summary>
        /// Tolerance for treating a component of the camera look direction as 1 or -1 in
        /// GetAffectedHandles.
        /// </summary>
        private float eps = 0.005f;
        /// <summary>
        /// Each handle paired with the face it drives; UpdateHandles and UpdateHandleTransforms
        /// switch on the alignment.
        /// </summary>
        private readonly List<(HandleAlignment alignment, HandleArrow handle)> handles = new List<(HandleAlignment alignment, HandleArrow handle)>();

        public RegionExtrude(UIDocument uidoc, IEnumerable<XYZ> region, double baseElevation, double height = 1, RegionExtrudeOptions options = null)
        {
            um = uidoc;

            // An empty region makes the Min and Max calls below throw InvalidOperationException.
            pts = region.Select(p => p.ToVector3()).ToList();

            this.options = options ?? new RegionExtrudeOptions();

            // Example: base 10 and height 3 give a top at 13.
            var topLevelHeight = (float)(baseElevation + height);

            var minX = pts.Min(p => p.X);
            var maxX = pts.Max(p => p.X);

            var minY = pts.Min(p => p.Y);
            var maxY = pts.Max(p => p.Y);

            boundingBox = new BoundingBox(new Vector3(minX, minY, (float)baseElevation), new Vector3(maxX, maxY, (float)topLevelHeight));

            var center = (boundingBox.Minimum + boundingBox.Maximum) / 2;
            // Bottom handle sits at the box center flattened to the base elevation.
            var h = center.Flat((float)baseElevation);

            handles.Add((HandleAlignment.Bottom,
                new HandleArrow(
                    h,
                    DragAxis.Z,
                    new HandleArrowOptions()
                    {
                        TransparentBrush = new System.Drawing.SolidBrush(this.options.FaceColor.ToDrawingColor()),
                    })));

            h = center.Flat((float)topLevelHeight);

            handles.Add((
                HandleAlignment.Top,
                new HandleArrow(
                    h,
                    DragAxis.Z,
                    new HandleArrowOptions()
                    {
                        TransparentBrush = new System.Drawing.SolidBrush(this.options.FaceColor.ToDrawingColor()),
                    })));

            // Positions and indices are computed now so the models already have geometry when
            // GetShapeElements groups them.
            CalculateGraphics();
        }

        /// <summary>
        /// Applies colors and material, then collects both handles, the edge lines and, when
        /// FillFaces is set, the face mesh into a new group that is also stored in GroupModel.
        /// </summary>
        public override GroupModel3D GetShapeElements()
        {
            CreateGraphics();

            var groupModel = new GroupModel3D();

            handles.ForEach(h => groupModel.Children.Add(h.handle.Handle));

            groupModel.Children.Add(lineGeometryModel);
            if (options.FillFaces)
            {
                groupModel.Children.Add(meshGeometryModel);
            }

            GroupModel = groupModel;
            return groupModel;
        }

        /// <summary>
        /// Sets appearance only; positions and indices come from CalculateGraphics.
        /// </summary>
        private void CreateGraphics()
        {
            lineGeometryModel.Color = options.LineColor;
            lineGeometryModel.Thickness = options.LineThickness;

            lineGeometryModel.IsHitTestVisible = false;

            if (options.FillFaces)
            {
                meshGeometryModel.Material = new DiffuseMaterial { DiffuseColor = options.FaceColor };
            }
        }

        private void CalculateGraphics()
        {
            // Positions are laid out as all floor points followed by all top points, so the top
            // copy of point i sits at index i + n, with n the outline count.
            var floordLevelPts = pts.Select(p => p.Flat(boundingBox.Minimum.Z)).ToList();
            var topLevelPts = pts.Select(p => p.Flat(boundingBox.Maximum.Z)).ToList();

            var floorLevelIndices = new List<int>();
            for (int i = 0; i< floordLevelPts.Count; i++)
            {
                // Closes the loop: with 4 points the pairs are 0-1, 1-2, 2-3, 3-0.
                var nextIndex = (i.Equals(floordLevelPts.Count-1)) ? 0 : (i + 1);
                floorLevelIndices.Add(i);
                floorLevelIndices.Add(nextIndex);
            }
            var topLevelIndices = new List<int>();
            for (int i = 0; i < topLevelPts.Count; i++)
            {
                var nextIndex = (i.Equals(topLevelPts.Count - 1)) ? 0 : (i + 1);
                // Same loop shifted by n; with 4 points, 4-5, 5-6, 6-7, 7-4.
                topLevelIndices.Add(i + floordLevelPts.Count);
                topLevelIndices.Add(nextIndex + floordLevelPts.Count);

            }
            var linkingIndices = new List<int>();
            for (int i = 0; i < floordLevelPts.Count; i++)
            {
                linkingIndices.Add(i);
                // Vertical edge from floor point i to its top copy; the offset uses the top count,
                // which equals the floor count.
                linkingIndices.Add(i+topLevelPts.Count);
            }


            var lines = new List<Vector3>();

            lines.AddRange(floordLevelPts);
            lines.AddRange(topLevelPts);

            lineGeometryModel.Geometry = new LineGeometry3D() { Positions = new Vector3Collection(lines), Indices = new IntCollection(floorLevelIndices.Concat(topLevelIndices).Concat(linkingIndices)) };

            if (options.FillFaces)
            {
                var indices = new List<int>();
                for(int i = 0; i < floordLevelPts.Count; i ++)
                {
                    // Each side wall is the quad i, next, next+n, i+n split into two triangles;
                    // with n = 4 and i = 3, next wraps to 0, giving 3-0-7 and 7-0-4.
                    var nextIndex = ((i+1) % floordLevelPts.Count);

                    indices.Add(i);
                    indices.Add(nextIndex);
                    indices.Add(i+ floordLevelPts.Count);

                    indices.Add(i + floordLevelPts.Count);
                    indices.Add(nextIndex);
                    indices.Add(nextIndex + floordLevelPts.Count);

                }

                // Caps: the floor outline is ear-cut and the same triangles, shifted by n, cover
                // the top. A failure here is swallowed, leaving a mesh with side walls only.
                try
                {
                    var polygonEarCuttingManager = new PolygonEarCuttingManager(floordLevelPts);
                    var floorLevelTriangulation = polygonEarCuttingManager.Triangulate().SelectMany(t => t);

                    if (floorLevelTriangulation.Any())
                    {
                        indices.AddRange(floorLevelTriangulation);
                        var topIndices = floorLevelTriangulation.Select(i => i + floordLevelPts.Count);
                        indices.AddRange(topIndices);
                    }
                }
                catch { }

                // The mesh shares the line positions, so floor and top indices address the same
                // points in both models.
                meshGeometryModel.Geometry = new MeshGeometry3D { Positions = new Vector3Collection(lines), Indices = new IntCollection(indices) };
            }

        }

        /// <summary>
        /// Builds a Revit solid from the outline and the box's current Z range, returning null
        /// instead of throwing.
        /// </summary>
        public Autodesk.Revit.DB.Solid GetResult()
        {
            Autodesk.Revit.DB.Solid solidResult;
            try
            {
                var baseElevation = boundingBox.Minimum.Z;

                var topLevelHeight = boundingBox.Maximum.Z;
                // Abs keeps the extrusion distance positive even if the Z values were stored out
                // of order.
                var height = Math.Abs(topLevelHeight - baseElevation);


                // The outline is flattened to the base, deduplicated with DistinctXY(3) and
                // converted back to XYZ, so repeated points do not become zero-length lines.
                var result = pts.Select(p => p.Flat(baseElevation)).DistinctXY(3).Select(p => p.ToXYZ()).ToList();

                // Fewer than three distinct points cannot enclose an area, so no solid is made.
                if (result.Count < 3)
                {
                    solidResult = null;
                    return solidResult;
                }
                var profile = new CurveLoop();

                for (int i = 0; i < result.Count; i++)
                {
                    // The last point links back to the first so the CurveLoop is closed.
                    var nextIndex = i.Equals(result.Count - 1) ? 0 : i + 1;
                    profile.Append((Curve)Line.CreateBound(result[i], result[nextIndex]));
                }

                // Extrudes the single profile along +Z by the height, so the solid spans base to
                // top.
                var solid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { profile }, XYZ.BasisZ, height);

                solidResult = solid;
            }
            catch
            {
                // Any exception from the Revit geometry calls, such as a loop the API rejects,
                // yields null.
                solidResult = null;
            }
            return solidResult;
        }

        // ---------------------------------MOUSE INPUT--------------------------------- //

        private void UpdateHandles(DraggableBillboardTextModel3D draggedHandle)
        {
            // On a list of tuples FirstOrDefault returns a default tuple whose handle is null when
            // the dragged model is not one of these handles.
            var hId = handles.FirstOrDefault(x => x.handle.Handle == draggedHandle);

            if (hId.handle == null) return;

            var hAlignment = hId.alignment;
            switch (hAlignment)
            {
                case HandleAlignment.Bottom:

                    var maxZ = boundingBox.Maximum.Z;
                    // Accepts the new bottom only when it stays at least MinEdgeLength from the
                    // top. Example: top 10, MinEdgeLength 1; a handle center at 9.5 is ignored,
                    // while at 8 the bottom moves to 8 and the handle's MaxZ becomes 9.
                    if (Math.Abs(maxZ - draggedHandle.BoundsWithTransform.Center.Z) >= options.MinEdgeLength)
                    {
                        UpdateBBox(boundingBox.Minimum.Flat(draggedHandle.BoundsWithTransform.Center.Z), boundingBox.Maximum);
                        hId.handle.Handle.MaxZ = boundingBox.Maximum.Z - options.MinEdgeLength;
                    }
                    break;
                case HandleAlignment.Top:
                    var minZ = boundingBox.Minimum.Z;
                    // Mirror of the bottom case: the top moves only when it stays MinEdgeLength
                    // from the bottom, and the top handle's MinZ is then held that far above the
                    // bottom.
                    if (Math.Abs(draggedHandle.BoundsWithTransform.Center.Z - minZ) >= options.MinEdgeLength)
                    {
                        UpdateBBox(boundingBox.Minimum, boundingBox.Maximum.Flat(draggedHandle.BoundsWithTransform.Center.Z));
                        hId.handle.Handle.MinZ = boundingBox.Minimum.Z + options.MinEdgeLength;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Tracks a drag while the pointer moves. It finds the hovered draggable billboard, and
        /// while the left button is down it rebuilds the box and meshes. Handle positions are not
        /// rewritten here; that happens on mouse up.
        /// </summary>
        public override void ViewportMouseMove3D(object sender, RoutedEventArgs args)
        {
            var viewport = (Viewport3DX)sender;
            var eventArgs = args as MouseMove3DEventArgs;

            DraggableBillboardTextModel3D draggedElement = null;
            // Without a model hit in the event, the viewport is hit-tested at the pointer position
            // and the first draggable billboard is taken.
            if (eventArgs == null || eventArgs.HitTestResult?.ModelHit == null)
            {
                var results = viewport.FindHits(eventArgs.Position);
                if (!results.Any(hit => hit.ModelHit is DraggableBillboardTextModel3D)) return;

                draggedElement = (DraggableBillboardTextModel3D)results.FirstOrDefault(hit => hit.ModelHit is DraggableBillboardTextModel3D).ModelHit;
                if (draggedElement == null) return;
            }
            else
            {
                draggedElement = (DraggableBillboardTextModel3D)eventArgs.HitTestResult.ModelHit;
            }
            if (draggedElement == null) return;
            if (WinAPIUtils.IsLeftMouseButtonPressed())
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.SizeNS;

                // Billboards that are not one of this shape's handles are ignored.
                if (!handles.Any(x => x.handle.Handle == draggedElement)) return;

                UpdateHandles(draggedElement);
                CalculateGraphics();
            }
        }

        /// <summary>
        /// Orders each component so Minimum holds the smaller and Maximum the larger value,
        /// whichever corner is passed as min; Z values 12 and 8 give min 8, max 12.
        /// </summary>
        private void UpdateBBox(SharpDX.Vector3 min, SharpDX.Vector3 max)
        {
            var minX = min.X < max.X ? min.X : max.X;
            var minY = min.Y < max.Y ? min.Y : max.Y;
            var minZ = min.Z < max.Z ? min.Z : max.Z;

            var maxX = min.X > max.X ? min.X : max.X;
            var maxY = min.Y > max.Y ? min.Y : max.Y;
            var maxZ = min.Z > max.Z ? min.Z : max.Z;

            boundingBox = new BoundingBox(new Vector3(minX, minY, minZ), new Vector3(maxX, maxY, maxZ));
        }

        /// <summary>
        /// Finishes a drag: applies the last handle position, rebuilds meshes, then moves the
        /// handles onto the new faces. Transforms come last because they read the updated box.
        /// </summary>
        public override void ViewportMouseUp3D(object sender, RoutedEventArgs args)
        {
            var viewport = (Viewport3DX)sender;

            // Only releases over a draggable billboard are handled.
            if(!(args is MouseUp3DEventArgs eventArgs) || !(eventArgs.HitTestResult?.ModelHit is DraggableBillboardTextModel3D)) return;

            DraggableBillboardTextModel3D draggedElement = null;
            if (eventArgs.HitTestResult == null || eventArgs.HitTestResult.ModelHit == null)
            {
                var results = viewport.FindHits(eventArgs.Position);
                if (!results.Any(hit => hit.ModelHit is DraggableBillboardTextModel3D)) return;

                draggedElement = (DraggableBillboardTextModel3D)results.FirstOrDefault(hit => hit.ModelHit is DraggableBillboardTextModel3D).ModelHit;
                if (draggedElement == null) return;
            }
            else
            {
                draggedElement = (DraggableBillboardTextModel3D)eventArgs.HitTestResult.ModelHit;
            }
            if (draggedElement == null) return;
            UpdateHandles(draggedElement);
            CalculateGraphics();
            UpdateHandleTransforms();
        }

        private void UpdateHandleTransforms()
        {
            // Targets are the box center flattened to the current bottom and top.
            Vector3 tCenter = (boundingBox.Minimum + boundingBox.Maximum) / 2;
            Vector3 pos;
            foreach (var (alignment, handle) in handles)
            {
                pos = default;
                switch (alignment)
                {
                    case HandleAlignment.Bottom:
                        pos = tCenter.Flat(boundingBox.Minimum.Z);
                        break;
                    case HandleAlignment.Top:
                        pos = tCenter.Flat(boundingBox.Maximum.Z);
                        break;
                    default:
                        continue;
                }
                // Offset from where the handle is drawn now, earlier transforms included, to its
                // target; drawn at Z 3 with the box bottom at 4 gives a +1 Z translation.
                var newPos = (pos - handle.Handle.BoundsWithTransform.Center);

                // The existing transform is kept as the first child and the translation appended,
                // so earlier moves are preserved and the new offset adds to them.
                var translateT = new Transform3DGroup();
                if (handle.Handle.Transform != null)
                {
                    translateT.Children.Add(handle.Handle.Transform);
                }
                translateT.Children.Add(new TranslateTransform3D(newPos.ToVector3D()));
                handle.Handle.Transform = translateT;
            }

        }

        // ---------------------------------CAMERA---------------------------------------- //

        public override void ViewportCameraChanged(object sender, RoutedEventArgs args)
        {
            // Refreshes handle visibility and orientation for the new camera; the three Align
            // calls act on disjoint alignment sets.
            if (!((Viewport3DX)sender == null))
            {
                AlignHandles();
                AlignVerticalHandles();
                AlignHorizontalHandle();
            }
        }

        /// <summary>
        /// Sets visibility on handles with the given alignments, then returns them. They are hidden
        /// when the chosen look-direction component is within eps of 1 or -1, visible otherwise.
        /// Looking along (0,0,-1) with the Z selector hides bottom and top.
        /// </summary>
        private IEnumerable<HandleArrow> GetAffectedHandles(Func<Vector3D, double> plane, IEnumerable<HandleAlignment> alignments)
        {
            var selectedHandles = handles.Where(x => alignments.Contains(x.alignment));

                    var cameraCheck = plane.Invoke(Viewport.Camera.LookDirection);

            if ((Math.Abs(1 - cameraCheck) <= eps || Math.Abs(-1 - cameraCheck) <= eps))
            {
                foreach (var handle in selectedHandles)
                {
                    if (!handle.handle.Handle.Visibility.Equals(Visibility.Hidden))
                    {
                        handle.handle.Handle.Visibility = Visibility.Hidden;
                    }
                }
            }
            else
            {
                foreach (var handle in selectedHandles)
                {
                    if (!handle.handle.Handle.Visibility.Equals(Visibility.Visible))
                    {
                        handle.handle.Handle.Visibility = Visibility.Visible;
                    }
                }
            }

            // The selection is lazy; callers enumerate it again after the visibility loop.
            return selectedHandles.Select(x => x.handle);
        }

        private void AlignHandles()
        {
            var cameraLookDirection = Viewport.Camera.LookDirection;
            cameraLookDirection.Normalize();
            float angle = 0;
            // Rounding to six places lets a nearly vertical view count as exactly vertical, where
            // X and Y are near zero and give no usable plan direction.
            var cameraCheck = Math.Abs(Math.Round(cameraLookDirection.Z, 6));
            if ( cameraCheck == 1)
            {
                if (um.ActiveGraphicalView is View3D view3d)
                {
                    cameraCheck = Math.Abs(Math.Round(view3d.GetOrientation().UpDirection.X, 6));
                    // In a top-down Revit 3D view, an up direction along X gives a quarter turn;
                    // otherwise, and in other view types, the angle is 0.
                    angle = cameraCheck.Equals(1) ? (float)(Math.PI / 2) : 0;
                }
                else
                {
                    angle = 0;
                }
            }
            else
            {
                // Plan angle of the look direction from +X; a normalized look of (1,1,-1) gives
                // π/4.
                angle = (float)Math.Atan2(cameraLookDirection.Y, cameraLookDirection.X);
            }
            var selectedHandles = GetAffectedHandles((v) => v.Z, new[] { HandleAlignment.Front, HandleAlignment.Back });

            foreach (var handle in selectedHandles)
            {
                ((BillboardSingleImage3D)handle.Handle.Geometry).Angle = angle;
            }
        }

        private void AlignVerticalHandles()
        {
            var cameraLookDirection = Viewport.Camera.LookDirection;
            cameraLookDirection.Normalize();
            float angle = 0;
            var cameraCheck = Math.Abs(Math.Round(cameraLookDirection.Z, 6));
            if (cameraCheck == 1)
            {
                if (um.ActiveGraphicalView is View3D view3d)
                {
                    cameraCheck = Math.Abs(Math.Round(view3d.GetOrientation().UpDirection.X, 6));
                    // Reverse of AlignHandles: in a top-down view the angle is 0 when up runs
                    // along X and a quarter turn otherwise.
                    angle = cameraCheck.Equals(1) ? 0 : (float)(Math.PI / 2);
                }
                else
                {
                    angle = (float)(Math.PI / 2);
                }
            }
            else
            {
                // Negated angle measured from +Y; looking along +X gives -π/2, along +Y gives 0.
                angle = -(float)Math.Atan2(cameraLookDirection.X, cameraLookDirection.Y);
            }

            var selectedHandles = GetAffectedHandles((v) => v.Y, new[] { HandleAlignment.Left, HandleAlignment.Right });

            foreach (var handle in selectedHandles)
            {
                ((BillboardSingleImage3D)handle.Handle.Geometry).Angle = angle;
            }
        }

        private void AlignHorizontalHandle()
        {
            // Bottom and top arrows are only shown or hidden, not rotated; the returned selection
            // is not used.
            GetAffectedHandles((v) => v.Z, new[] { HandleAlignment.Bottom, HandleAlignment.Top });
        }
    }
}
