/*
 * Lets the user mark out a box-shaped region over a point cloud in a Revit view by picking four
 * points in turn: bottom, width, length and height. A translucent prism, registered with an
 * external model manager, previews the box while the user picks. Select runs DefineArea under that
 * manager, then turns the prism's eight corners, pulled inward vertically by a tolerance, into six
 * bounding planes. The pick methods write shared fields that UpdatePrism reads to decide which
 * dimension the preview is stretching. While the height is picked, a mouse hook swaps the view's
 * sketch plane whenever the view turns, and DefineArea finally rolls back every model change made
 * inside its transaction group.
 */
#region Using Directives

#region using System

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SD = System.Drawing;
using SDI = System.Drawing.Imaging;
using W = System.Windows;
using WF = System.Windows.Forms;
using WM = System.Windows.Media;

#endregion

#region using Revit

using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExtensibleStorage;

#endregion

#region using SharpDX

using RevitWPFConnector;
using RevitWPFConnector.Model.Shapes;
using RevitWPFConnector.IntermediateModel.Management;

#endregion

#region using PointCloudAnalyzer

using PointCloudAnalyzer.Analysis;
using Models = PointCloudAnalyzer.Model;
using PointCloudAnalyzer.PointCloudToTopography.Handlers;

#endregion

#endregion

namespace PointCloudAnalyzer.Geometry.Shapes
{
    /// <summary>
    /// Holds the picked corners as fields, so each instance is meant for one selection run; the
    /// pick steps fill them in a fixed order that UpdatePrism relies on.
    /// </summary>
    public class PointCloudAreaSelector
    {
        #region Private Members

        /// <summary>
        /// Ref. of the parent document of the point encompassing the point cloud instance.
        /// </summary>
        private Document document;

        /// <summary>
        /// Ref. of the Revit UI document.
        /// </summary>
        private UIDocument uiDocument;

        /// <summary>
        /// Ref. of an external shape manager instance.
        /// </summary>
        private IntermediateModelManager? modelManager;

        /// <summary>
        /// Ref. of a point cloud analysis.
        /// </summary>
        private PointCloudAnalysis? analysis;

        /// <summary>
        /// Ref. of a point at the bottom face of the user-defined area.
        /// </summary>
        private XYZ? bottomPoint;

        /// <summary>
        /// Ref . of a point representing the width of the user-defined area.
        /// </summary>
        private XYZ? widthPoint;

        /// <summary>
        /// Ref of a point the represents the length of the user-defined area.
        /// </summary>
        private XYZ? lengthPoint;

        /// <summary>
        /// Ref of a point representing the height of the user-defined area.
        /// </summary>
        private XYZ? heightPoint;

        /// <summary>
        /// Ref of the current active view.
        /// </summary>
        private ElementId? activeViewId;

        /// <summary>
        /// Screen position at which the height preview last fell back to its default depth; it is
        /// only updated in that branch of UpdatePrism.
        /// </summary>
        private W.Point? lastCursorPosition;

        /// <summary>
        /// Ref of the colored prism that represents the user-defined bounding area.
        /// </summary>
        private QuadrilateralPrism prism = new QuadrilateralPrism(new QuadrilateralPrismOptions
        {
            LineColor = WM.Colors.Black,
            FillFaces = true,
            FaceColor = new SharpDX.Color4(0f, 0f, 1f, 0.25f)
        });

        /// <summary>
        /// Vertical amount, always non-negative, by which GetBoundingPoints moves the corners
        /// before planes are built.
        /// </summary>
        private double toleranceOffset = 0;

        /// <summary>
        /// Default depth below lengthPoint that the height preview shows until the cursor moves
        /// more than 5 units away.
        /// </summary>
        private double searchHeight = 0;

        /// <summary>
        /// Set by DefineArea when any pick yields no point or the UI reports it is closing, so
        /// callers can tell cancellation from a finished box.
        /// </summary>
        public bool IsUserClosed = false;

        /// <summary>
        /// Set by OnMouseMove after it replaces the sketch plane; PickHeightPoint clears it before
        /// each pick and only retries a failed pick when it was set meanwhile.
        /// </summary>
        private bool sketchPlaneUpdated = false;

        /// <summary>
        /// Starts as a zero vector rather than null, so the first-call branch in OnMouseMove is
        /// chosen by activeViewId being null.
        /// </summary>
        private XYZ activeViewDirection = new XYZ();

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Negative arguments are turned positive with Math.Abs, so a tolerance of -0.2 behaves as
        /// 0.2. The prism is added to the manager and UpdatePrism is handed over as its background
        /// action, which is how the preview gets refreshed outside the pick calls.
        /// </summary>
        public PointCloudAreaSelector(PointCloudAnalysis pointCloudAnalysis, double rangeTolerance = 0, double searchAreaHeight = 0)
        {
            document = pointCloudAnalysis.PointCloudInstance.Document;
            uiDocument = new UIDocument(pointCloudAnalysis.PointCloudInstance.Document);
            analysis = pointCloudAnalysis;
            toleranceOffset = Math.Abs(rangeTolerance);
            searchHeight = Math.Abs(searchAreaHeight);
            modelManager = new IntermediateModelManager(uiDocument, true);
            modelManager?.AddElement(prism);
            modelManager?.SetBackgroundAction(UpdatePrism);
        }

        #endregion

        #region Public Method(s)

        public List<Plane> Select()
        {
            List<Plane> planes;

            try
            {
                // Exceptions from DefineArea are swallowed here so the finally block always stops
                // the manager before the bounding planes are computed.
                try
                {
                    modelManager?.Start(DefineArea);  //  Start the external manager

                }
                catch (Exception) { }
                finally
                {
                    modelManager?.Stop(true);
                }

                // Runs even after a cancelled selection; when the prism does not hold eight
                // corners, ComputeBoundingPlanes returns an empty list, so the result is never
                // null.
                planes = ComputeBoundingPlanes(GetBoundingPoints());
            }
            catch (Exception)
            {
                planes = new List<Plane>();
            }

            return planes;
        }

        /// <summary>
        /// Only a full set of eight corners is changed: the first four are lowered and the last
        /// four raised by toleranceOffset. Any other count comes back unchanged. With a tolerance
        /// of 0.1, a corner at Z 10 among the first four becomes 9.9, and one at Z 0 among the last
        /// four becomes 0.1.
        /// </summary>
        public List<XYZ> GetBoundingPoints()
        {
            var points = prism.BoundingBoxPoints;

            if (points.Count.Equals(8))
            {
                var top = points.Take(4).Select(LowerByTolerance);
                var bottom = points.Skip(4).Select(RaiseByTolerance);

                points = new List<XYZ>();
                points.AddRange(top);
                points.AddRange(bottom);
            }

            return points;
        }

        #endregion

        #region Private Method(s)

        /// <summary>
        /// Builds three pairs of opposite planes from edges leaving corner 0: 0 to 1, 1 to 2 and 0
        /// to 4. Each pair has one plane through corner 0 with the edge direction as normal and one
        /// through corner 6 with the reversed normal. The list order is these three pairs in turn.
        /// Fewer than eight points or any exception gives an empty list, never a partial one,
        /// because faces is replaced in the catch.
        /// </summary>
        private List<Plane> ComputeBoundingPlanes(IList<XYZ> points)
        {
            List<Plane> faces;
            if (points.Count < 8)
            {
                faces = new List<Plane>();
                return faces;
            }

            faces = new List<Plane>();

            try
            {
                var edge01 = points[1].Subtract(points[0]).Normalize();
                var edge02 = points[2].Subtract(points[1]).Normalize();
                var edge03 = points[4].Subtract(points[0]).Normalize();

                faces.Add(Plane.CreateByNormalAndOrigin(edge01, points[0]));
                faces.Add(Plane.CreateByNormalAndOrigin(edge01.Negate(), points[6]));

                faces.Add(Plane.CreateByNormalAndOrigin(edge02, points[0]));
                faces.Add(Plane.CreateByNormalAndOrigin(edge02.Negate(), points[6]));

                faces.Add(Plane.CreateByNormalAndOrigin(edge03, points[0]));
                faces.Add(Plane.CreateByNormalAndOrigin(edge03.Negate(), points[6]));
            }
            catch
            {
                faces = new List<Plane>();
            }

            return faces;
        }

        /// <summary>
        /// Compute and defines the boundary of the selected area by interactively picking points.
        /// </summary>
        private void DefineArea()
        {
            using (var transGroup = new TransactionGroup(document))
            {
                transGroup.Start($"MultiDimensionAreaSelector_{Guid.NewGuid()}");

                try
                {
                    /*  Create and open a transaction within the transaction group */
                    using (var transaction = new Transaction(document))
                    {
                        transaction.Start("MultiDimensionAreaSelectorTransaction");

                        // Committed in its own transaction because hiding the work plane changes
                        // the document, which needs an open transaction.
                        uiDocument?.ActiveGraphicalView?.HideActiveWorkPlane();

                        transaction.Commit();
                    }

                    PickBottomPoint();

                    if (bottomPoint == null || UIControlHandler.IsClosing)
                    {
                        IsUserClosed = true;

                        return;
                    }

                    prism.AddPoint(bottomPoint);

                    PickWidthPoint();

                    if (widthPoint == null || UIControlHandler.IsClosing)
                    {
                        IsUserClosed = true;

                        return;
                    }

                    prism.AddPoint(widthPoint);

                    PickLengthPoint();

                    if (lengthPoint == null || UIControlHandler.IsClosing)
                    {
                        IsUserClosed = true;

                        return;
                    }

                    prism.AddPoint(lengthPoint);

                    PickHeightPoint();

                    if (heightPoint == null || UIControlHandler.IsClosing)
                    {
                        IsUserClosed = true;

                        return;
                    }

                    prism.AddPoint(heightPoint);
                }
                catch { }
                finally
                {
                    // The view state is saved before the rollback and restored after it, so
                    // undoing the group's changes does not also discard where the user was
                    // looking.
                    var navigator = new Views.ViewNavigator();

                    navigator.Save(uiDocument);

                    if (transGroup.HasStarted())
                    {
                        transGroup.RollBack();
                    }

                    navigator.Restore();
                }
            }
        }

        /// <summary>
        /// Repeats the cloud pick until it yields a point or the user presses Escape, which clears
        /// bottomPoint and ends the loop.
        /// </summary>
        private void PickBottomPoint()
        {
            double? zval;
            XYZ? e;

            try
            {
                while (true)
                {
                    var pressedESC = false;

                    bottomPoint = analysis?.PickPointFromPointCloud(false, out pressedESC);

                    if (pressedESC)
                    {
                        bottomPoint = null;
                        break;
                    }

                    if (bottomPoint is not null)
                    {
                        break;
                    }
                }
            }
            finally
            {
                // Projects the pick along the view direction down to the lowest Z of the point
                // cloud's bounding box, so the box floor sits under the whole cloud. If no
                // bounding box is available, -1 is used as the level. A null projection keeps the
                // raw pick.
                if (bottomPoint is not null)
                {
                    /*  Set the user-defined depth */

                    zval = analysis?.PointCloudInstance?.get_BoundingBox(null)?.Min?.Z ?? -1;
                    e = Models.CoordinationUtils.ProjectByViewDirection(bottomPoint, uiDocument.ActiveGraphicalView, zval.Value);

                    if (e is not null)
                    {
                        bottomPoint = e;
                    }
                }
            }
        }

        /// <summary>
        /// Get the start point that represents the width of the user-defined bounding area.
        /// </summary>
        private void PickWidthPoint()
        {
            try
            {
                if (uiDocument != null)
                {
                    GeometryExtensions.EnsureActiveView(uiDocument);
                }

                widthPoint = uiDocument.Selection.PickPoint(GetObjectSnapTypes(), Localizer.Translate("x length"));

                widthPoint = Models.CoordinationUtils.ProjectByViewDirection(widthPoint, uiDocument.ActiveGraphicalView, bottomPoint.Z);
                if (widthPoint is not null)
                {
                    widthPoint = GeometryExtensions.WithZ(widthPoint, bottomPoint.Z);
                }
            }
            catch { }
        }

        /// <summary>
        /// Works like PickWidthPoint, but also passes the point to ProjectOntoNormal with
        /// widthPoint as origin and the bottom-to-width direction as normal, so the second side is
        /// measured from the end of the first. Returns the pick's screen position, or null when
        /// anything throws.
        /// </summary>
        private W.Point? PickLengthPoint()
        {
            W.Point? v2scp_screen;
            W.Point? w2scp_screen;

            try
            {
                if (uiDocument != null)
                {
                    GeometryExtensions.EnsureActiveView(uiDocument);
                }

                lengthPoint = uiDocument.Selection.PickPoint(GetObjectSnapTypes(), Localizer.Translate("y length"));

                // The screen position is taken from the raw pick, before any projection changes
                // it.
                v2scp_screen = Models.CoordinationUtils.TransformToScreenPoint(uiDocument, lengthPoint);

                lengthPoint = Models.CoordinationUtils.ProjectByViewDirection(lengthPoint, uiDocument.ActiveGraphicalView, bottomPoint.Z);
                if (lengthPoint is not null)
                {
                    lengthPoint = GeometryExtensions.ProjectOntoNormal(lengthPoint, widthPoint, widthPoint.Subtract(bottomPoint).Normalize());
                }

                if (lengthPoint is not null)
                {
                    lengthPoint = GeometryExtensions.WithZ(lengthPoint, bottomPoint.Z);
                }

                w2scp_screen = v2scp_screen;
            }
            catch
            {
                w2scp_screen = null;
            }

            return w2scp_screen;
        }

        /// <summary>
        /// Set the height of the user-defined bounding area.
        /// </summary>
        private void PickHeightPoint()
        {
            try
            {
                var manager = new Others.Hooks.MouseHookManager();

                manager.SetMouseMoveAction(OnMouseMove);
                manager.SetTimerDelay(50);

                manager.Register(uiDocument.Application);

                /*  This dialog-based selection will fail on first attemp due to location occurring
                 * within a different document (non-model document) coordinate space. */

                while (true)
                {
                    try
                    {
                        sketchPlaneUpdated = false;

                        heightPoint = uiDocument.Selection.PickPoint(Localizer.Translate("height"));
                        break;
                    }
                    catch (Exception)
                    {
                        if (!sketchPlaneUpdated)
                        {
                            break;
                        }
                    }
                }

                manager.Unregister();

                if (heightPoint is null)
                {
                    return;
                }

                // Only the height is kept: the pick is projected onto the vertical line through
                // lengthPoint, so lengthPoint (3, 4, 0) and a pick at (5, 1, 7) give (3, 4, 7).
                heightPoint = ((Curve)Line.CreateUnbound(lengthPoint, XYZ.BasisZ)).Project(heightPoint).XYZPoint;       // Project point onto unbound line.
            }
            catch { }
        }

        /// <summary>
        /// Rebuilds the sketch plane only when the active view or its direction has changed since
        /// the last call. The first call always proceeds. The new plane faces the viewer and passes
        /// through the point cloud's center, so height picks land at the cloud's depth.
        /// </summary>
        private void OnMouseMove(W.Point value)
        {
            //  Get a new active plane

            if (!(uiDocument?.ActiveGraphicalView?.IsValidObject ?? false))
            {
                return;
            }

            /*  
             * Compute a plane given a normal crossing through the point cloud.
             */

            if (activeViewId is null || activeViewDirection is null)
            {
                activeViewId = uiDocument.ActiveGraphicalView.Id;
                activeViewDirection = uiDocument.ActiveGraphicalView.ViewDirection;
            }
            else if (activeViewDirection.IsAlmostEqualTo(uiDocument?.ActiveGraphicalView.ViewDirection) && activeViewId.Equals(uiDocument.ActiveGraphicalView.Id))
            {
                return;
            }

            Plane? plane = null;

            try
            {
                plane = Plane.CreateByNormalAndOrigin(uiDocument.ActiveGraphicalView.ViewDirection, analysis.PointCloudCenter);
            }
            catch { return; }

            var t = new Transaction(document);

            // A transaction is opened only when the document is not already modifiable, and it is
            // committed only if this call started it.
            if (!document.IsModifiable)
            {
                t.Start("MouseMove_1");
            }

            try
            {
                uiDocument.ActiveGraphicalView.HideActiveWorkPlane();

                uiDocument.ActiveGraphicalView.SketchPlane = SketchPlane.Create(document, plane);
            }
            catch { }

            if (t.HasStarted())
            {
                t.Commit();
            }

            //  Update variables

            activeViewId = uiDocument.ActiveGraphicalView.Id;
            activeViewDirection = uiDocument.ActiveGraphicalView.ViewDirection;

            sketchPlaneUpdated = true;

            // Escape aborts the pending PickPoint so PickHeightPoint retries it against the new
            // plane.
            WindowHelper.PressEscape(false);
        }

        /// <summary>
        /// Which corner the preview moves depends on which picked fields are still null, so it
        /// follows the order of the DefineArea steps. Nothing happens before the bottom is picked,
        /// after the height is picked, or when the active view, its matching manager view or the
        /// cursor's model point is unavailable.
        /// </summary>
        private void UpdatePrism()
        {
            XYZ? prc;
            bool? zval;
            UIView v;
            W.Point w;

            //  Update the dimensions of the prism corresponding with the user-defined bounding area.

            if (bottomPoint is null)
            {
                return; // Exit if first point has not been determined yet
            }

            /**************************************************************************
            * Dynamically update the prism dimensions based on user input onscreen.
            * 
            * This will affect the overall height and the overall breadth dimensions.
            * 
            * After the prism has been finalized, the user can select the contained 
            * point cloud instance as the target for the 3D analysis operation.
            * 
            ***************************************************************************/

            zval = uiDocument?.ActiveGraphicalView?.IsValidObject;

            if (!zval.GetValueOrDefault())
            {
                return;
            }

            v = modelManager?.UIViews?.FirstOrDefault(IsActiveUIView);
            zval = v?.IsValidObject;

            if (!zval.GetValueOrDefault())
            {
                return;
            }

            // The current Windows cursor position is mapped into model coordinates through the
            // manager's view that matches the active view.
            w = GeometryExtensions.ToWindowsPoint(WF.Cursor.Position);

            prc = Models.CoordinationUtils.TransformToRevitPoint(document, v, w);
            if (prc is null)
            {
                return;
            }

            // Width stage: the cursor point is projected to the bottom level the same way
            // PickWidthPoint treats a real pick, so the preview matches what a click would give.
            if (widthPoint is null)
            {
                prc = Models.CoordinationUtils.ProjectByViewDirection(prc, uiDocument.ActiveGraphicalView, bottomPoint.Z);
                if (prc is null)
                {
                    return;
                }

                prc = GeometryExtensions.WithZ(prc, bottomPoint.Z);

                prism?.Update(prc);       // Update shape manager
            }
            else if (lengthPoint is null)
            {
                prc = Models.CoordinationUtils.ProjectByViewDirection(prc, uiDocument.ActiveGraphicalView, bottomPoint.Z);
                if (prc is null)
                {
                    return;
                }

                prc = GeometryExtensions.ProjectOntoNormal(prc, widthPoint, widthPoint.Subtract(bottomPoint).Normalize());
                if (prc is null)
                {
                    return;
                }

                prc = GeometryExtensions.WithZ(prc, bottomPoint.Z);

                prism?.Update(prc);       // Update shape manager
            }
            else if (heightPoint is null)
            {
                // Height stage: while the cursor stays within 5 units of the stored position, or
                // none is stored yet, the preview uses lengthPoint lowered by searchHeight and
                // stores the cursor. For example, a stored (100, 100) and a cursor at (103, 104)
                // are exactly 5 apart, so this branch runs.
                if (!lastCursorPosition.HasValue || GeometryExtensions.PointDistance(w, lastCursorPosition.Value) <= 5)
                {
                    lastCursorPosition = w;
                    prc = lengthPoint - new XYZ(0, 0, searchHeight);
                }
                else
                {
                    // Once the cursor has moved farther, the height is derived from the vertical
                    // through lengthPoint, the view's negated up direction and the cursor point. A
                    // null result leaves the prism unchanged.
                    prc = Models.CoordinationUtils.IntersectRayWithPlane(lengthPoint, XYZ.BasisZ, uiDocument.ActiveGraphicalView.UpDirection.Negate(), prc);
                    if (prc is null)
                    {
                        return;
                    }
                }

                prism?.Update(prc);   //  Update shape manager
            }
        }

        #endregion

        #region Public Static Method(s)

        /// <summary>
        /// Get object snap types used to as options for point-cloud picking.
        /// </summary>
        public static ObjectSnapTypes GetObjectSnapTypes()
        {
            return ObjectSnapTypes.Endpoints | ObjectSnapTypes.Midpoints | ObjectSnapTypes.Nearest | ObjectSnapTypes.Intersections | ObjectSnapTypes.Centers | ObjectSnapTypes.Points;
        }
        #endregion

        #region Delegate(s)

        /// <summary>
        /// Used by GetBoundingPoints on the first four corners; only Z changes.
        /// </summary>
        private XYZ LowerByTolerance(XYZ x)
        {
            return x - new XYZ(0, 0, toleranceOffset);
        }

        /// <summary>
        /// Used by GetBoundingPoints on the last four corners; only Z changes.
        /// </summary>
        private XYZ RaiseByTolerance(XYZ x)
        {
            return x + new XYZ(0, 0, toleranceOffset);
        }

        /// <summary>
        /// Matches a manager view to the document's active view by element id, which lets
        /// UpdatePrism choose the view the cursor is over.
        /// </summary>
        private bool IsActiveUIView(UIView x)
        {
            return x.ViewId.Equals(uiDocument.ActiveGraphicalView.Id);
        }
        #endregion
    }
}
