/*
 * Lets the user resize an axis-aligned box in a Helix Toolkit SharpDX viewport, starting from a
 * Revit BoundingBoxXYZ and returning the edited box as one. Six handle arrows sit at the face
 * centers. While the left button is held, mouse-move events resize the box from the dragged
 * handle's position through FitArrow and FitBox and redraw the wireframe. Mouse-up does the same
 * and also moves every handle back to the center of its face. Camera changes turn the side arrows
 * to follow the view and hide any handle pair whose drag axis lines up with the view direction,
 * and _bbox is the shared state all these steps read and replace.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using HelixToolkit.Wpf.SharpDX;
using RevitWPFConnector.Common.Data;
using RevitWPFConnector.Common.Extensions;
using RevitWPFConnector.Common.UITools;
using RevitWPFConnector.Model.Common;
using RevitWPFConnector.Model.Common.Templates;
using SharpDX;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BoundingBox = SharpDX.BoundingBox;
using GeometryModel3D = HelixToolkit.Wpf.SharpDX.GeometryModel3D;

namespace RevitWPFConnector.Model.Shapes
{
    public class ParallelepipedSelector :
        RevitWPFConnectorShape
    {
        /// <summary>
        /// Used only to read the active Revit view when orienting arrows in plan-like views.
        /// </summary>
        private UIDocument _uidoc;

        /// <summary>
        /// Current selection; FitBox replaces it as a whole, and the handles, the wireframe and
        /// GetResult all read it.
        /// </summary>
        private BoundingBox _bbox;
        /// <summary>
        /// Not hit-testable, so mouse picks pass through the wireframe to the handles.
        /// </summary>
        private LineGeometryModel3D _wfBox = new LineGeometryModel3D() { Color = Colors.Blue, Thickness = 0.35, IsHitTestVisible = false };

        /// <summary>
        /// Smallest gap allowed between a dragged handle and the face it is checked against, in the
        /// box's units.
        /// </summary>
        private float _step = 0.01f;
        /// <summary>
        /// Tolerance on a look-direction component when deciding whether to hide a handle pair.
        /// </summary>
        private float _ang = 0.005f;

        /// <summary>
        /// Pairs each arrow with the face it controls; the constructor fills it once, in the order
        /// bottom, top, left, right, front, back.
        /// </summary>
        private List<(HandleAlignment, HandleArrow)> _handleList = new List<(HandleAlignment, HandleArrow)>();

        /// <summary>
        /// Converts the Revit box to SharpDX form, then places one handle at each face center with
        /// the drag axis given for that face. The wireframe is built last so it matches the initial
        /// box.
        /// </summary>
        public ParallelepipedSelector(UIDocument uidoc, BoundingBoxXYZ bbox)
        {
            _uidoc = uidoc;

            _bbox = new BoundingBox(bbox.Min.ToVector3(), bbox.Max.ToVector3());
            var boxCenter = (_bbox.Minimum + _bbox.Maximum) / 2;

            var bottomPlane = boxCenter.Flat(_bbox.Minimum.Z);
            _handleList.Add((HandleAlignment.Bottom, new HandleArrow(bottomPlane, DragAxis.Z)));

            bottomPlane = boxCenter.Flat(_bbox.Maximum.Z);
            _handleList.Add((HandleAlignment.Top, new HandleArrow(bottomPlane, DragAxis.Z)));

            bottomPlane = new Vector3(boxCenter.X, _bbox.Minimum.Y, boxCenter.Z);
            _handleList.Add((HandleAlignment.Left, new HandleArrow(bottomPlane, DragAxis.Y)));

            bottomPlane = new Vector3(boxCenter.X, _bbox.Maximum.Y, boxCenter.Z);
            _handleList.Add((HandleAlignment.Right, new HandleArrow(bottomPlane, DragAxis.Y)));

            bottomPlane = new Vector3(_bbox.Minimum.X, boxCenter.Y, boxCenter.Z);
            _handleList.Add((HandleAlignment.Front, new HandleArrow(bottomPlane, DragAxis.X)));

            bottomPlane = new Vector3(_bbox.Maximum.X, boxCenter.Y, boxCenter.Z);
            _handleList.Add((HandleAlignment.Back, new HandleArrow(bottomPlane, DragAxis.X)));

            RebuildWireframe();
        }

        /// <summary>
        /// Get selection result in Revit limits.
        /// </summary>
        /// <returns>BoundingBoxXYZ.</returns>
        public BoundingBoxXYZ GetResult()
        {
            // Builds the Revit box with the X and Y components of the internal box exchanged and Z
            // kept; an internal minimum of (1, 2, 3) gives a Min of (2, 1, 3).
            var min = new XYZ(_bbox.Minimum.Y, _bbox.Minimum.X, _bbox.Minimum.Z);
            var max = new XYZ(_bbox.Maximum.Y, _bbox.Maximum.X, _bbox.Maximum.Z);
            var bbox = new BoundingBoxXYZ() { Min = min, Max = max };

            return bbox;
        }

        private void RebuildWireframe()
        {
            _wfBox.Geometry = LineBuilder.GenerateBoundingBox(_bbox);
        }

        private void FitArrow(DraggableBillboardTextModel3D handle)
        {
            // Resizes the box so the face of the dragged handle moves to the handle's current
            // center, then limits that handle's travel to stay _step short of the other face. A
            // handle not in _handleList yields the default tuple, whose arrow is null, so nothing
            // happens.
            var handlePair = _handleList.FirstOrDefault(x => ReferenceEquals(x.Item2.Handle, handle));
            if (handlePair.Item2 is null)
                return;

            switch (handlePair.Item1)
            {
                case HandleAlignment.Bottom: //bottom
                    // Skips the resize when the handle is within _step of the top face, so the
                    // height stays nonzero; a top at 10.0 and a handle at 9.995 give 0.005 < 0.01,
                    // and nothing changes.
                    if (Math.Abs(_bbox.Maximum.Z - handle.BoundsWithTransform.Center.Z) < _step)
                        break;
                    FitBox(_bbox.Minimum.Flat(handle.BoundsWithTransform.Center.Z), _bbox.Maximum);
                    // Caps the handle _step below the top, so later drags stop before reaching it.
                    handlePair.Item2.Handle.MaxZ = _bbox.Maximum.Z - _step;
                    break;

                case HandleAlignment.Top: //top
                    if (Math.Abs(handle.BoundsWithTransform.Center.Z - _bbox.Minimum.Z) < _step)
                        break;
                    FitBox(_bbox.Minimum, _bbox.Maximum.Flat(handle.BoundsWithTransform.Center.Z));
                    handlePair.Item2.Handle.MinZ = _bbox.Minimum.Z + _step;
                    break;

                case HandleAlignment.Left: //left
                    if (Math.Abs(_bbox.Maximum.Y - handle.BoundsWithTransform.Center.Y) < _step)
                        break;
                    FitBox(new Vector3(_bbox.Minimum.X, handle.BoundsWithTransform.Center.Y, _bbox.Minimum.Z),
                        _bbox.Maximum);
                    handlePair.Item2.Handle.MaxY = _bbox.Maximum.Y - _step;
                    break;

                case HandleAlignment.Right: //right
                    if (Math.Abs(handle.BoundsWithTransform.Center.Y - _bbox.Minimum.Y) < _step)
                        break;
                    FitBox(_bbox.Minimum, new
                        Vector3(_bbox.Maximum.X, handle.BoundsWithTransform.Center.Y, _bbox.Maximum.Z));
                    handlePair.Item2.Handle.MinY = _bbox.Minimum.Y + _step;
                    break;

                case HandleAlignment.Front: //front
                    // Here the check compares with the minimum X face, while Back compares with
                    // the minimum face too.
                    if (Math.Abs(_bbox.Minimum.X - handle.BoundsWithTransform.Center.X) < _step)
                        break;
                    FitBox(new Vector3(handle.BoundsWithTransform.Center.X, _bbox.Minimum.Y, _bbox.Minimum.Z),
                        _bbox.Maximum);
                    handlePair.Item2.Handle.MaxX = _bbox.Maximum.X - _step;
                    break;

                case HandleAlignment.Back: //back
                    if (Math.Abs(handle.BoundsWithTransform.Center.X - _bbox.Minimum.X) < _step)
                        break;
                    FitBox(_bbox.Minimum, new
                        Vector3(handle.BoundsWithTransform.Center.X, _bbox.Maximum.Y, _bbox.Maximum.Z));
                    handlePair.Item2.Handle.MinX = _bbox.Minimum.X + _step;
                    break;
            }
        }

        private void TransformHandles()
        {
            // Moves each handle back to the center of its face on the current box. The existing
            // transform is kept as the first child of a new group, so transforms nest with every
            // call instead of being replaced.
            var boxCenter = (_bbox.Minimum + _bbox.Maximum) / 2;
            Vector3 handlePlane;
            Transform3DGroup transformGroup;

            foreach (var h in _handleList)
            {
                handlePlane = new Vector3();

                switch (h.Item1)
                {
                    case HandleAlignment.Bottom: //bottom
                        handlePlane = boxCenter.Flat(_bbox.Minimum.Z);
                        break;

                    case HandleAlignment.Top: //top
                        handlePlane = boxCenter.Flat(_bbox.Maximum.Z);
                        break;

                    case HandleAlignment.Left: //left
                        handlePlane = new Vector3(boxCenter.X, _bbox.Minimum.Y, boxCenter.Z);
                        break;

                    case HandleAlignment.Right: //right
                        handlePlane = new Vector3(boxCenter.X, _bbox.Maximum.Y, boxCenter.Z);
                        break;

                    case
                        HandleAlignment.Front: //front
                        handlePlane = new Vector3(_bbox.Minimum.X, boxCenter.Y, boxCenter.Z);
                        break;

                    case
                        HandleAlignment.Back: //back
                        handlePlane = new Vector3(_bbox.Maximum.X, boxCenter.Y, boxCenter.Z);
                        break;

                    // Any alignment outside the six faces leaves that handle untouched.
                    default:
                        continue;
                }

                // The offset is measured from the handle's transformed bounds; a handle at (5, 2,
                // 0) whose face center is (5, 4, 0) gets a translation of (0, 2, 0).
                var translate = handlePlane - h.Item2.Handle.BoundsWithTransform.Center;
                transformGroup = new Transform3DGroup();
                if (h.Item2.Handle.Transform != null)
                    transformGroup.Children.Add(h.Item2.Handle.Transform);
                transformGroup.Children.Add(new TranslateTransform3D(translate.ToVector3D()));
                h.Item2.Handle.Transform = transformGroup;
            }
        }

        /// <summary>
        /// Rebuilds _bbox from two corners given in any order by taking the smaller and larger
        /// value on each axis; (0, 5, 2) and (3, 1, 4) give minimum (0, 1, 2) and maximum (3, 5,
        /// 4).
        /// </summary>
        private void FitBox(Vector3 v1, Vector3 v2)
        {
            var minX = v1.X < v2.X ? v1.X : v2.X;
            var minY = v1.Y < v2.Y ? v1.Y : v2.Y;
            var minZ = v1.Z < v2.Z ? v1.Z : v2.Z;

            var maxX = v1.X > v2.X ? v1.X : v2.X;
            var maxY = v1.Y > v2.Y ? v1.Y : v2.Y;
            var maxZ = v1.Z > v2.Z ? v1.Z : v2.Z;

            _bbox = new BoundingBox(new Vector3(minX, minY, minZ), new Vector3(maxX, maxY, maxZ));
        }

        public override GroupModel3D GetShapeElements()
        {
            // Each call makes a new group and stores it in GroupModel. The same _wfBox and handle
            // instances are reused, so later geometry and transform changes show in the returned
            // group.
            var groupModel = new GroupModel3D();

            groupModel.Children.Add(_wfBox);

            _handleList.ForEach(x => groupModel.Children.Add(x.Item2.Handle));

            GroupModel = groupModel;

            return groupModel;
        }

        public override void ViewportMouseMove3D(object sender, RoutedEventArgs args)
        {
            // The handle comes from the event's hit or, when that hit is empty, from FindHits at
            // the pointer. The box changes only while the left button is held, and handles are not
            // re-centered here; that waits for mouse-up.
            var viewport3DX = (Viewport3DX)sender;
            var point3DArgs = args as MouseMove3DEventArgs;

            DraggableBillboardTextModel3D hit = null;

            //if 3D model has empty space, try to detect handle using custom method
            if (point3DArgs == null || point3DArgs.HitTestResult == null || point3DArgs.HitTestResult.ModelHit == null)
            {
                // Takes the first handle among all hits at the pointer, skipping any other model
                // in front of it.
                var hits = viewport3DX.FindHits(point3DArgs!.Position);

                if (!hits.Any(x => x.ModelHit is DraggableBillboardTextModel3D))
                    return;

                hit = (DraggableBillboardTextModel3D) hits.FirstOrDefault(x => x.ModelHit is DraggableBillboardTextModel3D)!.ModelHit;

                //final check: is hit still null
                if (hit is null)
                    return;
            }
            else
            {
                //or get handle from model hit
                hit = point3DArgs.HitTestResult.ModelHit as DraggableBillboardTextModel3D;
            }

            if (hit is null)
                return;

            //if button is pressed, than move handle to desired place and fit bounding box
            if (WinAPIUtils.IsLeftMouseButtonPressed())
            {
                // Shows the resize cursor during the drag.
                Cursor.Current = Cursors.SizeNS;

                // The hit must be one of this selector's own handles; other billboard models in
                // the viewport are ignored.
                if (_handleList.Any(x => ReferenceEquals(x.Item2.Handle, hit)))
                {
                    FitArrow(hit);
                    RebuildWireframe();
                }
            }
        }

        public override void ViewportMouseUp3D(object sender, RoutedEventArgs args)
        {
            var viewport3DX = (Viewport3DX)sender;
            var point3DArgs = args as MouseUp3DEventArgs;

            // Returns unless the release landed on a DraggableBillboardTextModel3D, so a release
            // over empty space leaves the box and handles as the last move left them.
            if (point3DArgs == null ||
                (point3DArgs.HitTestResult == null || !(point3DArgs.HitTestResult.ModelHit is DraggableBillboardTextModel3D)))
                return;

            DraggableBillboardTextModel3D hit = null;

            //if 3D model has empty space, try to detect handle using custom method
            if (point3DArgs.HitTestResult == null || point3DArgs.HitTestResult.ModelHit == null)
            {
                var hits = viewport3DX.FindHits(point3DArgs!.Position);

                if (!hits.Any(x => x.ModelHit is DraggableBillboardTextModel3D))
                    return;

                hit = (DraggableBillboardTextModel3D) hits.FirstOrDefault(x => x.ModelHit is DraggableBillboardTextModel3D)!.ModelHit;

                if (hit is null)
                    return;
            }
            else
            {
                //or get handle from model hit
                hit = (DraggableBillboardTextModel3D) point3DArgs.HitTestResult.ModelHit;
            }

            if (hit is null)
                return;

            if (_handleList.Any(x => ReferenceEquals(x.Item2.Handle, hit)))
            {
                FitArrow(hit);
                RebuildWireframe();

                // Runs after the box update because each handle's target comes from the new _bbox;
                // when the box center moves, handles on the other faces shift with it.
                TransformHandles();
            }
        }

        public override void ViewportCameraChanged(object sender, RoutedEventArgs args)
        {
            // Updates run in this order: front and back arrows, left and right arrows, then bottom
            // and top visibility, each reading the camera through the base Viewport.
            var viewport3DX = (Viewport3DX)sender;

            if (viewport3DX == null)
                return;

            RotateHandles();
            BillboardHandles();
            ShowHideHandles();
        }

        #region Manage Accessibility of Handles

        /// <summary>
        /// Hides the pair named in oppositeHandles when alignVector, applied to the normalized look
        /// direction, is within _ang of +1 or −1, and shows the pair otherwise. Visibility is
        /// assigned only when it differs. The returned arrows come from a deferred Where over
        /// _handleList, so they are the pair's arrows whether hidden or shown.
        /// </summary>
        private IEnumerable<HandleArrow> ShowHandles(Func<Vector3D, double> alignVector, IEnumerable<HandleAlignment> oppositeHandles)
        {
            //arrows to be modified
            var allHandles = _handleList.Where(x => oppositeHandles.Contains(x.Item1));

            //get dot product: will detect attitude of camera relatively to XY plane
            var lookDir = Viewport.Camera.LookDirection;
            lookDir.Normalize();
            var product = alignVector(lookDir);

            //looks like selection if perpendicular to opposite handles: hide it
            //arrows tend to increase too much when parallelepiped is too small
            //so the best solution is to hide those handles and you won't need update for result updating
            var eq0 = Math.Abs(1.0d - product) <= _ang;
            // With _ang at 0.005, a component of −0.997 gives |−1 − (−0.997)| = 0.003 and hides
            // the pair, while −0.99 gives 0.01 and keeps it visible.
            var eq1 = Math.Abs(-1.0d - product) <= _ang;
            var eq = eq0 || eq1;

            if (eq == true)
            {
                foreach (var item in allHandles)
                {
                    if (item.Item2.Handle.Visibility.Equals(Visibility.Hidden))
                        continue;

                    item.Item2.Handle.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                foreach (var item in allHandles)
                {
                    if (item.Item2.Handle.Visibility.Equals(Visibility.Visible))
                        continue;

                    item.Item2.Handle.Visibility = Visibility.Visible;
                }
            }

            //show arrows only
            return allHandles.Select(x => x.Item2);
        }

        #endregion

        #region Rotate and Billboard Arrows

        /// <summary>
        /// Sets the billboard angle of the front and back arrows. In a plan-like view, where the
        /// rounded Z of the look direction is ±1, the angle is π/2 when the Revit 3D view's up
        /// direction has X of ±1, otherwise 0. In other views it is atan2(Y, X) of the look
        /// direction, so (0.577, 0.577, −0.577) gives π/4.
        /// </summary>
        private void RotateHandles()
        {
            var lookDir = Viewport.Camera.LookDirection;
            lookDir.Normalize();

            float ang = 0;

            // Rounding to six places lets a Z of −0.9999999 count as −1.
            var dotProd = Math.Abs(Math.Round(lookDir.Z, 6));
            var isPlan = dotProd.Equals(1);

            if (isPlan)
            {
                // A straight-down look direction gives no heading, so the Revit view's up
                // direction supplies it; a view that is not a View3D falls back to angle 0.
                var view3d = _uidoc.ActiveGraphicalView as View3D;

                if (view3d != null)
                {
                    dotProd = Math.Abs(Math.Round(view3d.GetOrientation().UpDirection.X, 6));
                    ang = dotProd.Equals(1) ? (float) (Math.PI / 2) : 0;
                }
                else
                {
                    //this should never heppend
                    //(not UI, not transfer elem, active undo ops, zoom/pan)
                    ang = 0;
                }
            }
            else
                ang = (float) Math.Atan2(lookDir.Y, lookDir.X);

            // Front and back move along X, so the X component decides whether they are hidden.
            var arrows = ShowHandles(x => (float) x.X, new[] { HandleAlignment.Front, HandleAlignment.Back });
            // The cast requires each handle's geometry to be a BillboardSingleImage3D; any other
            // geometry throws here.
            foreach (var h in arrows)
                ((BillboardSingleImage3D) ((GeometryModel3D) h.Handle).Geometry).Angle = ang;
        }

        /// <summary>
        /// Uses the same plan-view test as RotateHandles with the choices swapped: 0 when the up X
        /// is ±1, otherwise π/2, and π/2 without a View3D. In other views the angle is −atan2(X,
        /// Y), so a look direction of (1, 0, 0) gives −π/2 and (0, 1, 0) gives 0.
        /// </summary>
        private void BillboardHandles()
        {
            var lookDir = Viewport.Camera.LookDirection;
            lookDir.Normalize();

            float ang = 0;

            var dotProd = Math.Abs(Math.Round(lookDir.Z, 6));
            var isPlan = dotProd.Equals(1);

            if (isPlan)
            {
                var view3d = _uidoc.ActiveGraphicalView as View3D;

                if (view3d != null)
                {
                    dotProd = Math.Abs(Math.Round(view3d.GetOrientation().UpDirection.X, 6));
                    ang = dotProd.Equals(1) ? 0 : (float) (Math.PI / 2);
                }
                else
                {
                    //this should never heppend
                    //(not UI, not transfer elem, active undo ops, zoom/pan)
                    ang = (float) (Math.PI / 2);
                }
            }
            else
            {
                //rotate left-right arrows towards the view direction
                ang = -(float) Math.Atan2(lookDir.X, lookDir.Y);
            }

            // Visibility of the left and right pair depends on the Y component of the look
            // direction.
            var arrows = ShowHandles(x => (float) x.Y, new[] { HandleAlignment.Left, HandleAlignment.Right });
            foreach (var h in arrows)
                ((BillboardSingleImage3D) ((GeometryModel3D) h.Handle).Geometry).Angle = ang;
        }

        /// <summary>
        /// Bottom and top arrows get only their visibility updated; their angle is left as it is.
        /// </summary>
        private void ShowHideHandles()
        {
            ShowHandles(x => (float) x.Z, new[] { HandleAlignment.Bottom, HandleAlignment.Top });
        }

        #endregion
    }
}
