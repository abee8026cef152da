/*
 * Shows a snap indicator over a Revit view when the cursor is near one of a set of model points,
 * and lets Tab cycle among nearby points. UpdateSnapPosition is meant to be called repeatedly: it
 * projects every source point to screen coordinates, picks the one nearest the cursor and either
 * applies it or clears. Tab, reached through the keyboard hook after RegisterTab, builds an
 * ordered list of candidate indexes once, then steps through it. That list, the current point and
 * the stored view corners are shared state, and Clear resets the list so the next Tab rebuilds it.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitWPFConnector.Common;
using RevitWPFConnector.Common.Extensions;
using RevitWPFConnector.Common.Hooks;
using RevitWPFConnector.Common.UITools;
using RevitWPFConnector.IntermediateModel.UI.Windows;
using Application = Autodesk.Windows.ComponentManager;
using Cursor = System.Windows.Forms.Cursor;
using Point = System.Windows.Point;

#endregion

namespace RevitWPFConnector.Model.Interaction.SnapToPoint
{
    public class SnapToPointManager
    {
        #region Private properties
        
        private Document m_doc;
        private readonly UIDocument m_uidoc;
        private readonly SnapToPointOptions m_options;

        private SnapIndicator m_gizmo;

        /// <summary>
        /// Model points that can be snapped to; a point's position in this list is the Index stored
        /// in each PointerState.
        /// </summary>
        private List<XYZ> m_sourcePoints = new List<XYZ>();

        /// <summary>
        /// Screen projections of the source points from the latest UpdateSnapPosition pass; Tab and
        /// FindLineIndexes search this list.
        /// </summary>
        private List<PointerState> m_massSnapPoints = new List<PointerState>();

        private IntermediateWindowViewport3DX m_intermediateWindow;

        private KeyboardHookManager m_hookTab;
        /// <summary>
        /// Point currently shown by the indicator; null after Clear, which makes Tab do nothing.
        /// </summary>
        private PointerState m_curSnapMassPoint;

        /// <summary>
        /// Optional callback that returns model elements at given points; Tab uses ModelCurve
        /// results to order candidates along connected lines.
        /// </summary>
        private Func<IEnumerable<XYZ>, List<Element>> m_getSuitableElementsByPoints;

        #endregion

        #region Public properties

        /// <summary>
        /// Model position of the applied snap point, or null when nothing is snapped.
        /// </summary>
        public XYZ PreSelectedPoint = null;

        /// <summary>
        /// View id and zoom corners from the previous pass, compared by ComparisonCornersOfView to
        /// detect a change of view, pan or zoom.
        /// </summary>
        private ElementId m_uiView3DId = ElementId.InvalidElementId;
        private IEnumerable<XYZ> m_view3DCorners = new List<XYZ>();

        /// <summary>
        /// Source indexes that Tab cycles through; empty means no Tab cycle is active.
        /// </summary>
        private List<int> m_directedIndexLineList = new List<int>();

        #endregion

        #region Constructors
        
        public SnapToPointManager(
            Document doc,
            IntermediateWindowViewport3DX intermediateWindow,
            IEnumerable<XYZ> sourcePoints,
            SnapToPointOptions options = null)
        {
            m_doc = doc;
            // The UIDocument is built from the given Document rather than passed in.
            m_uidoc = new UIDocument(m_doc);

            m_intermediateWindow = intermediateWindow;
            m_sourcePoints = sourcePoints.ToList();

            m_options = options ?? new SnapToPointOptions();

            m_gizmo = new SnapIndicator(doc, intermediateWindow, m_options);

            m_hookTab = new KeyboardHookManager();
            // Wires the keyboard hook's Tab key to this instance's Tab method.
            m_hookTab.SetTabAction(Tab);
        }

        #endregion

        #region Public methods
        
        public void RegisterTab()
        {
            // The WPF handle is IntPtr.Zero until the window has a source, so this should run
            // after the intermediate window is shown.
            m_hookTab?.Register(new List<IntPtr>
            {
                Application.ApplicationWindow,
                new WindowInteropHelper(m_intermediateWindow).Handle
            });
        }

        public void UnregisterTab()
        {
            m_hookTab?.Unregister();
        }

        public void SetSuitableElementsFunction(Func<IEnumerable<XYZ>, List<Element>> function)
        {
            m_getSuitableElementsByPoints = function;
        }

        public void UpdateSourcePoints(IEnumerable<XYZ> sourcePoints)
        {
            // Clear is needed because stored indexes and the Tab list refer to positions in the
            // old list.
            m_sourcePoints = sourcePoints.ToList();
            Clear();
        }

        public void UpdateSnapPosition()
        {
            if (!m_sourcePoints.Any())
            {
                Clear();
                return;
            }

            if (m_uidoc?.ActiveGraphicalView?.IsValidObject != true)
            {
                Clear();
                return;
            }

            // Sheets, schedules, table views and perspective 3D views are excluded, and any of
            // them hides the indicator.
            if (m_uidoc.ActiveGraphicalView is ViewSheet || m_uidoc.ActiveGraphicalView is ViewSchedule || m_uidoc.ActiveGraphicalView is TableView || (m_uidoc.ActiveGraphicalView is View3D view3D && view3D.IsPerspective))
            {
                Clear();
                return;
            }

            // Finds the open UIView that shows the active view, which supplies the window
            // rectangle and zoom corners.
            var uiView3D = m_uidoc.GetOpenUIViews().FirstOrDefault(uiView => uiView.ViewId.Equals(m_uidoc.ActiveGraphicalView.Id));

            if (uiView3D?.IsValidObject != true)
            {
                Clear();
                return;
            }

            var xOffset = m_gizmo.GetWidth();
            var yOffset = m_gizmo.GetHeight();
            var cursorPos = Cursor.Position.ToPoint(ViewportFitter.BaseScale);

            var rectangleOfUIView3D = uiView3D.GetWindowRectangle().ToRect(false);

            // The cursor must lie inside the view rectangle shrunk by the indicator's width and
            // height, otherwise the snap is cleared.
            var rectangleOfSafety = rectangleOfUIView3D.SetOffsetInside(xOffset, yOffset);

            if (!rectangleOfSafety.IsInsideRectangle(cursorPos))
            {
                Clear();
                return;
            }

            IList<XYZ> corners = new List<XYZ>();

            try
            {
                // Failures from GetZoomCorners are swallowed, leaving the list empty.
                corners = uiView3D.GetZoomCorners();
            }
            catch
            {
            }

            // With no corners the method returns without clearing, so the previous indicator state
            // stays as it was.
            if (!corners.Any())
                return;

            m_massSnapPoints = new List<PointerState>();

            foreach (var point in m_sourcePoints)
            {
                var screenPoint = CoordinationUtils.TransformToScreenPoint(corners, rectangleOfUIView3D, m_uidoc.ActiveGraphicalView, point);

                m_massSnapPoints.Add(new PointerState
                {
                    Index = m_sourcePoints.IndexOf(point),
                    Position = point,
                    ScreenPoint = screenPoint
                });
            }

            // The list is non-empty here because the source points are non-empty, so this is the
            // point nearest the cursor on screen.
            var curSnapMassPoint = m_massSnapPoints.OrderBy(m => Extensions.CalculateDistance(m.ScreenPoint, cursorPos)).FirstOrDefault();

            // Selected point in the same cells of view and unchanged position of corners
            if (m_directedIndexLineList.Any(index => index == curSnapMassPoint.Index) && !ComparisonCornersOfView(uiView3D))
            {
                // Min distance to the nearest
                if (Extensions.CalculateDistance(curSnapMassPoint.ScreenPoint, cursorPos) >= m_options.MaxDistanceBetweenSnapAndCursor)
                {
                    Clear();
                }
            }
            else
            {
                // Builds a box the size of the indicator centred on the screen point and grows it
                // by OutsideOffsetInPx. For example, a 12-pixel-wide indicator at x = 100 starts
                // at x = 94 before growing.
                var inflatedRectangle = new Rect(curSnapMassPoint.ScreenPoint.X - xOffset / 2, curSnapMassPoint.ScreenPoint.Y - yOffset / 2, xOffset, yOffset)
                    .SetOffsetOutside(m_options.OutsideOffsetInPx, m_options.OutsideOffsetInPx);

                if (inflatedRectangle.IsInsideRectangle(cursorPos))
                {
                    Apply(curSnapMassPoint);
                }
                else
                {
                    Clear();
                }
            }

            // Stored on every pass that reaches here, so the next pass compares against this view
            // and zoom.
            m_view3DCorners = corners;
            m_uiView3DId = uiView3D.ViewId;
        }

        private void Apply(PointerState curSnapMassPoint)
        {
            m_curSnapMassPoint = curSnapMassPoint;
            PreSelectedPoint = curSnapMassPoint.Position;

            m_gizmo?.MoveTo(curSnapMassPoint.ScreenPoint);
            m_gizmo?.SetVisible(true);
        }

        private void Clear()
        {
            m_curSnapMassPoint = null;
            PreSelectedPoint = null;
            // Clearing the list ends the Tab cycle, so the next Tab rebuilds candidates from the
            // cursor position.
            m_directedIndexLineList = new List<int>();
            m_gizmo?.SetVisible(false);
        }

        /// <summary>
        ///     Equals checking
        /// </summary>
        private bool ComparisonCornersOfView(UIView uiView3D)
        {
            IList<XYZ> corners = new List<XYZ>();

            try
            {
                corners = uiView3D.GetZoomCorners();
            }
            catch
            {
            }


            if (!corners.Any())
                return false;

            // Returns true when the first or last zoom corner moved, or when the view id differs
            // from the stored one.
            return (!corners.First().IsAlmostEqualTo(m_view3DCorners.First()) || !corners.Last().IsAlmostEqualTo(m_view3DCorners.Last()) || !uiView3D.ViewId.Equals(m_uiView3DId));
        }

        /// <summary>
        /// Does nothing unless a point is applied. The candidate list is built only when empty, and
        /// later presses reuse it.
        /// </summary>
        public void Tab()
        {
            if (m_curSnapMassPoint == null)
                return;

            if (!m_directedIndexLineList.Any())
            {
                var cursorPos = Cursor.Position.ToPoint(ViewportFitter.BaseScale);
                var xOffset = m_gizmo.GetWidth();
                var yOffset = m_gizmo.GetHeight();

                var nearestMassSnapPoints = new List<PointerState>();

                foreach (var massSnapPoint in m_massSnapPoints)
                {
                    var inflatedRectangle = new Rect(massSnapPoint.ScreenPoint.X - xOffset / 2, massSnapPoint.ScreenPoint.Y - yOffset / 2, xOffset, yOffset)
                        .SetOffsetOutside(m_options.OutsideOffsetInPx, m_options.OutsideOffsetInPx);

                    // Candidates use the same inflated hit box as UpdateSnapPosition, so only
                    // points whose box contains the cursor can be cycled.
                    if (inflatedRectangle.IsInsideRectangle(cursorPos))
                        nearestMassSnapPoints.Add(massSnapPoint);
                }

                if (!nearestMassSnapPoints.Any())
                    return;

                nearestMassSnapPoints = nearestMassSnapPoints.OrderBy(m => Extensions.CalculateDistance(m.ScreenPoint, cursorPos)).ToList();

                var suitableElements = new List<Element>();

                try
                {
                    // A missing callback or a thrown exception leaves the element list null, which
                    // falls back to the candidates ordered by screen distance.
                    suitableElements = m_getSuitableElementsByPoints?.Invoke(nearestMassSnapPoints.Select(m => m.Position)).Where(e => e != null).ToList() ?? null;
                }
                catch (Exception)
                {
                }

                m_directedIndexLineList = suitableElements != null && suitableElements.Any() ? FindLineIndexes(nearestMassSnapPoints, suitableElements) : nearestMassSnapPoints.Select(m => m.Index).Distinct().ToList();
            }

            // With fewer than two candidates there is nothing to cycle to.
            if (m_directedIndexLineList.Count < 2)
                return;

            var index = m_directedIndexLineList.IndexOf(m_curSnapMassPoint.Index);

            if (index.Equals(-1))
                return;

            // Advances cyclically. For the list [4, 7, 2] with the current index 2, position 2 is
            // the last, so it wraps to 0 and applies point 4.
            var nextIndex = index.Equals(m_directedIndexLineList.Count - 1) ? 0 : index + 1;

            var indexPoint = m_directedIndexLineList[nextIndex];

            // Looks up the point by source index, so the screen position comes from the latest
            // projection.
            var snapPoint = m_massSnapPoints.FirstOrDefault(m => m.Index == indexPoint);

            Apply(snapPoint);
        }

        /// <summary>
        ///     This algorithm tries to construct chains of End to End points for lines
        /// </summary>
        private List<int> FindLineIndexes(List<PointerState> massSnapPoints, List<Element> elements)
        {
            // Holds ids of curves already followed, so each curve adds its far end at most once.
            var processedIndexes = new List<ElementId>();

            var nearestMassSnapPoints = new List<PointerState>();

            // Each candidate is added in distance order, followed by the far ends of the
            // unprocessed ModelCurves that touch it. For candidates A and B and a line from A to
            // C, the result is A, C, B.
            foreach (var massSnapPoint in massSnapPoints)
            {
                nearestMassSnapPoints.Add(massSnapPoint);

                var lines = new List<ModelCurve>();

                foreach (var element in elements)
                {
                    if (!(element is ModelCurve modelLine))
                        continue;

                    var condition = modelLine.GeometryCurve.GetEndPoint(0).IsAlmostEqualTo(massSnapPoint.Position) || modelLine.GeometryCurve.GetEndPoint(1).IsAlmostEqualTo(massSnapPoint.Position);

                    if (!condition)
                        continue;

                    lines.Add(modelLine);
                }

                foreach (var curve in lines)
                {
                    if (processedIndexes.Any(l => l.Equals(curve.Id)))
                        continue;

                    var nextPoint = curve.GeometryCurve.GetEndPoint(0).IsAlmostEqualTo(massSnapPoint.Position) ? curve.GeometryCurve.GetEndPoint(1) : curve.GeometryCurve.GetEndPoint(0);

                    // The far end is searched among all projected points, not only the candidates,
                    // so the chain can reach points outside the cursor box.
                    var nextSnapMassPoint = m_massSnapPoints.FirstOrDefault(m => m.Position.IsAlmostEqualTo(nextPoint));

                    if (nextSnapMassPoint?.Position == null)
                        continue;

                    processedIndexes.Add(curve.Id);

                    nearestMassSnapPoints.Add(nextSnapMassPoint);
                }
            }

            // Distinct keeps the first occurrence, so the order in which points were reached is
            // preserved.
            var indexList = nearestMassSnapPoints.Select(m => m.Index).Distinct().ToList();

            return indexList;
        }

        #endregion
    }
}
