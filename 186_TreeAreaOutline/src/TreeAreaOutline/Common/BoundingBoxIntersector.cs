/*
 * Finds the elements of a Revit view whose bounding boxes fall under a rectangle dragged on
 * screen, as in window or crossing selection. GetUnderRectangle first stores the drag direction in
 * a field. It then converts both screen corners to model points through the view's zoom corners
 * and moves them onto the view's plane. Next it builds a transform into view coordinates anchored
 * at the first point, and finally tests each non-type element's view-space box against the
 * rectangle. Left-to-right drags need full containment, right-to-left drags accept any overlap,
 * and elements already held by the highlight manager are left out.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Media.Media3D;
using Point = System.Drawing.Point;

using TreeAreaOutline.MainBL;

namespace TreeAreaOutline.Common
{
    public partial class BoundingBoxIntersector
    {
        /// <summary>
        /// Supplies the ids that are already highlighted; GetElementsFromView drops these from
        /// every result.
        /// </summary>
        readonly HighlightManager highlightManager;

        /// <summary>
        /// Replaced by Adjust with the view's document, so GetLeftLimit looks up levels in the
        /// document of the view being adjusted.
        /// </summary>
        Document doc;
        /// <summary>
        /// Set by GetUnderRectangle before any element is tested, then read by IsInRectangle; an
        /// IsInRectangle call outside that path uses whatever the last call left here.
        /// </summary>
        SelectionDirection selectionDirection;

        public BoundingBoxIntersector(Document doc, HighlightManager highlightManager)
        {
            this.doc = doc;
            this.highlightManager = highlightManager;
        }

        /// <summary>
        /// The transform is anchored at the first adjusted point, so that point becomes the
        /// view-space origin. Any exception on the way returns an empty list instead of
        /// propagating.
        /// </summary>
        public IList<Element> GetUnderRectangle(View view, (Point firstPoint, Point secondPoint) rectanglePoints)
        {
            try
            {
                //Determine if need to filter by Inside (Rectangle contains Element Bounding) or Overlaps (Rectangle intersect Element Bounding);
                selectionDirection = GetWindowSelectionMode(rectanglePoints);

                (XYZ p, XYZ q) = GetPoints(rectanglePoints, view);
                Transform transform = GetViewTransForm(p, view);
                Rect3D viewRectangle = GetViewRectangle((p, q), view, transform); //get rectangle in view coordinates

                return GetElementsFromView(view, viewRectangle, transform);
            }
            catch (Exception)
            {
                return new List<Element>();
            }
        }

        /// <summary>
        /// Equal X values count as RightToLeft, so a zero-width drag selects by overlap. Example:
        /// first X 300 and second X 120 give RightToLeft.
        /// </summary>
        SelectionDirection GetWindowSelectionMode((Point firstPoint, Point secondPoint) rectanglePoints)
        {
            //Window from left to right
            SelectionDirection windowSelectionMode = rectanglePoints.firstPoint.X < rectanglePoints.secondPoint.X ? SelectionDirection.LeftToRight : SelectionDirection.RightToLeft;
            return windowSelectionMode;
        }

        (XYZ first, XYZ second) GetPoints((Point first, Point second) rectanglePoints, View view)
        {
            // Each corner is converted with a new UIDocument of the view's document. The
            // conversion reads the active graphical view, not the view passed in, and Adjust then
            // places the point on the given view's plane.
            XYZ firstPointInBuildGeometry = FromScreenToRevit(new UIDocument(view.Document), rectanglePoints.first);
            XYZ firstPoint = Adjust(firstPointInBuildGeometry, view);

            XYZ secondPointInBuildGeometry = FromScreenToRevit(new UIDocument(view.Document), rectanglePoints.second);
            XYZ secondPoint = Adjust(secondPointInBuildGeometry, view);

            (XYZ, XYZ) points = (firstPoint, secondPoint);
            return points;
        }

        List<Element> GetElementsFromView(View view, Rect3D viewRectangle, Transform transform)
        {
            // Collected once before filtering, so each element costs one set lookup.
            HashSet<ElementId> highlightedIds = GetHighlightedIds();

            // The collector is limited to elements in the view and skips type elements; the
            // rectangle and highlight tests then run in memory through LINQ.
            var elementsFromView = new FilteredElementCollector(view.Document, view.Id)
                .WhereElementIsNotElementType()
                .Where(x => IsInRectangle(x, view, viewRectangle, transform))
                .Where(element => !highlightedIds.Contains(element.Id))
                .ToList();

            return elementsFromView;
        }

        HashSet<ElementId> GetHighlightedIds()
        {
            HashSet<ElementId> highlightedIds = highlightManager.GetHighlightedPoints()
                .Select(x => x.ElementId)
                .ToHashSet();

            return highlightedIds;
        }

        /// <summary>
        /// The transform can rotate the box, so the corners are transformed and re-boxed before
        /// comparing; the result is an axis-aligned box in view space that may be larger than the
        /// element itself.
        /// </summary>
        bool IsInRectangle(Element element, View view, Rect3D rect, Transform transform)
        {
            BoundingBoxXYZ bounding = element.get_BoundingBox(view);
            if (bounding == null)
            {
                //if to pick by the bounding box
                return false;
            }

            // All eight corners built from min and max are transformed; the axis-aligned box is
            // rebuilt from those points in view space.
            List<XYZ> corners = (from i in Enumerable.Range(0, 2) from j in Enumerable.Range(0, 2) from k in Enumerable.Range(0, 2)
                                 select transform.OfPoint(new XYZ(bounding.get_Bounds(i).X, bounding.get_Bounds(j).Y, bounding.get_Bounds(k).Z))).ToList();
            Rect3D box = GetRect3DFromBounding(corners);

            //if to pick elements by the box, which is included into SelectionRectangle in whole, either just has intersection
            bool contains = selectionDirection.Equals(SelectionDirection.LeftToRight) ? rect.Contains(box) : rect.IntersectsWith(box);

            return contains;
        }

        /// <summary>
        /// Builds the smallest axis-aligned box around the points. Example: X from 2 to 5, Y from
        /// -1 to 3 and Z from 0 to 4 give origin (2,-1,0) and size (3,4,4).
        /// </summary>
        Rect3D GetRect3DFromBounding(List<XYZ> bounding)
        {
            double xMin = bounding.Min(x => x.X);
            double xMax = bounding.Max(x => x.X);

            double yMin = bounding.Min(y => y.Y);
            double yMax = bounding.Max(y => y.Y);

            double zMin = bounding.Min(z => z.Z);
            double zMax = bounding.Max(z => z.Z);

            Rect3D box = new Rect3D(xMin, yMin, zMin, xMax - xMin, yMax - yMin, zMax - zMin);
            return box;
        }

        /// <summary>
        /// Only the X and Y extents come from the two corners, and taking min and max makes their
        /// order irrelevant. Example: view-space points (0,0,0) and (-6,4,0) give X from -6 to 0
        /// and Y from 0 to 4.
        /// </summary>
        Rect3D GetViewRectangle((XYZ p, XYZ q) points, View view, Transform transform)
        {
            List<XYZ> list = (from n in new List<XYZ> { points.p, points.q } select transform.OfPoint(n)).ToList();

            double xMin = list.Min(x => x.X);
            double xMax = list.Max(x => x.X);
            double yMin = list.Min(x => x.Y);
            double yMax = list.Max(x => x.Y);

            double zMin, zMax;
            // The depth slab extends one million units both behind and in front of the view
            // plane, so depth never limits the selection.
            if (!transform.BasisZ.IsAlmostEqualTo(view.ViewDirection.Negate().Normalize()))
            {
                zMin = -1000000.0;
                zMax = 1000000.0;
            }
            else
            {
                zMin = -1000000.0;
                zMax = 1000000.0;
            }

            XYZ puntoBasso = new XYZ(xMin, yMin, zMin);
            XYZ puntoAlto = new XYZ(xMax, yMax, zMax);
            Rect3D rectangle = new Rect3D(puntoBasso.X, puntoBasso.Y, puntoBasso.Z, puntoAlto.X - puntoBasso.X, puntoAlto.Y - puntoBasso.Y, puntoAlto.Z - puntoBasso.Z);
            return rectangle;
        }

        /// <summary>
        /// Builds a frame at the given origin with X along the view's right direction, Z along its
        /// view direction and Y as Z cross X. It returns the inverse, which maps model points into
        /// that frame, so the origin itself maps to (0,0,0).
        /// </summary>
        Transform GetViewTransForm(XYZ viewRectangleOrigin, View view)
        {
            Transform transform = Transform.Identity;
            transform.Origin = viewRectangleOrigin;
            transform.BasisX = view.RightDirection.Normalize();
            transform.BasisZ = view.ViewDirection.Normalize();
            transform.BasisY = transform.BasisZ.CrossProduct(transform.BasisX).Normalize();

            Transform inverse = transform.Inverse;

            return inverse;
        }

        /// <summary>
        /// Maps a screen pixel to a model point on the active view's plane. It returns null when no
        /// open UI view matches, when the pixel lies outside the view window, or when the helper
        /// lines do not meet.
        /// </summary>
        public XYZ FromScreenToRevit(UIDocument uiDocument, Point p)
        {
            UIView uIView = GetUIView(uiDocument);
            XYZ result;

            if(uIView == null)
            {
                result = null;
            }
            else
            {
                View activeView = uiDocument.ActiveGraphicalView;
                Autodesk.Revit.DB.Rectangle rectangle = uIView.GetWindowRectangle();

                // Fraction of the window width measured from the left edge. Example: Left 100,
                // Right 500 and X 200 give 0.25.
                double percOrizzontale = (p.X - rectangle.Left) / (double)(rectangle.Right - rectangle.Left);

                if (percOrizzontale > 1.0 || percOrizzontale < 0.0)
                {
                    result = null;
                }
                else
                {
                    // Fraction measured from the Bottom edge toward Top. Example: Top 50, Bottom
                    // 450 and Y 350 give (350-450)/(50-450) = 0.25.
                    double percVerticale = (p.Y - rectangle.Bottom) / (double)(rectangle.Top - rectangle.Bottom);

                    if (percVerticale > 1.0 || percVerticale < 0.0)
                    {
                        result = null;
                    }
                    else
                    {
                        // A line from the first zoom corner along the right direction and a line
                        // from the second corner down the up direction meet at the corner between
                        // them. The two distances to that point are therefore the visible width
                        // and height in model units.
                        IList<XYZ> zoomCorners = uIView.GetZoomCorners();
                        XYZ vertice = zoomCorners[0];
                        XYZ xyz2 = zoomCorners[1];
                        Line curve = Line.CreateUnbound(vertice, activeView.RightDirection);
                        Line curve2 = Line.CreateUnbound(xyz2, activeView.UpDirection.Negate());
                        XYZ xyz3 = null;

                        xyz3 = CurveIntersections.GetIntersectionPoint(curve2, curve);

                        if (xyz3 == null)
                        {
                            result = null;
                        }
                        else
                        {
                            double num = xyz3.DistanceTo(vertice);
                            double num2 = xyz3.DistanceTo(xyz2);
                            // Offsets the first zoom corner by the two fractions of those extents.
                            // Example: width 40, height 30 and fractions 0.25 and 0.5 give a point
                            // 10 units right of and 15 units up from that corner.
                            XYZ xyz4 = vertice + activeView.RightDirection.Normalize() * percOrizzontale * num + activeView.UpDirection.Normalize() * percVerticale * num2;
                            result = xyz4;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null when there is no active graphical view or when none of the open UI views
        /// shows it.
        /// </summary>
        UIView GetUIView(UIDocument uiDocument)
        {
            View activeView = uiDocument.ActiveGraphicalView;
            UIView result;

            if(activeView == null)
            {
                result = null;
            }
            else
            {
                result = uiDocument.GetOpenUIViews().FirstOrDefault((UIView x) => x.ViewId == activeView.Id);
            }

            return result;
        }

        /// <summary>
        /// viewPlan and viewSection have their specific static types, so these calls bind to the
        /// private overloads rather than recursing into this one. 3D views and any other view type
        /// return the point unchanged.
        /// </summary>
        public XYZ Adjust(XYZ point, View view)
        {
            doc = view.Document;
            View view2 = view;

            XYZ result;
            if (!(view2 is View3D))
            {
                if (!(view2 is ViewPlan viewPlan))
                {
                    if (!(view2 is ViewSection viewSection))
                    {
                        result = point;
                    }
                    else
                    {
                        result = Adjust(point, viewSection);
                    }
                }
                else
                {
                    result = Adjust(point, viewPlan);
                }
            }
            else
            {
                result = point;
            }

            return result;
        }

        /// <summary>
        /// Moves the point along the crop box's local Z onto its Z = 0 plane. The point is
        /// converted into crop-box coordinates, its Z is zeroed, and it is mapped back by inverting
        /// the inverse. Example: local (3,2,7) becomes (3,2,0).
        /// </summary>
        XYZ Adjust(XYZ vista, ViewSection vistaSezione)
        {
            Transform inverse = vistaSezione.CropBox.Transform.Inverse;
            XYZ xyz = inverse.OfPoint(vista);
            XYZ inizio = new XYZ(xyz.X, xyz.Y, 0.0);
            XYZ result = inverse.Inverse.OfPoint(inizio);

            return result;
        }

        /// <summary>
        /// Keeps X and Y and sets Z to the elevation of the plan's bottom clip plane.
        /// </summary>
        XYZ Adjust(XYZ vista, ViewPlan vistaPianta)
        {
            double leftBound = GetLeftLimit(vistaPianta);

            return new XYZ(vista.X, vista.Y, leftBound);
        }

        /// <summary>
        /// The bottom clip plane's level elevation plus its offset, or 0 when no level is found.
        /// Example: a level at 10 with offset -2 gives 8.
        /// </summary>
        double GetLeftLimit(ViewPlan viewPlan)
        {
            PlanViewRange viewRange = viewPlan.GetViewRange();
            Level lowerLevel = doc.GetElement(viewRange.GetLevelId(PlanViewPlane.BottomClipPlane)) as Level;
            double leftBound;

            if (lowerLevel == null)
            {
                leftBound = 0.0;
            }
            else
            {
                double lowerLevelElevation = lowerLevel.ProjectElevation;
                double offsetFromLevel = viewRange.GetOffset(PlanViewPlane.BottomClipPlane);
                leftBound = lowerLevelElevation + offsetFromLevel;
            }

            return leftBound;
        }
    }
}
