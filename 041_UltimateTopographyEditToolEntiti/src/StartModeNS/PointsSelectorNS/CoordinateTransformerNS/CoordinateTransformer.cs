/*
 * Converts between screen pixel positions and Revit model coordinates for the active view, using
 * the view's window rectangle and its zoom corners. Screen-to-model turns the cursor into
 * fractions of the window width and height, then measures those fractions along the view's right
 * and up directions from the lower-left zoom corner. Model-to-screen does the reverse through a
 * transform whose origin is that corner. Both screen-to-model overloads return null unless the
 * view model manager reports the cursor above the view, and every conversion returns null for
 * points outside the visible area.
 */
using System.Collections.Generic;
using System.Drawing;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Linq;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using Point = System.Drawing.Point;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.CoordinateTransformerNS
{
    internal class CoordinateTransformer : ICoordinateTransformer
    {   
        #region Constructor

        /// <summary>
        /// Consulted only through IsAboveView, which gates both screen-to-model overloads.
        /// </summary>
        private readonly IMainViewModelManager _mainViewModelManager;

        public CoordinateTransformer(IMainViewModelManager mainViewModelManager)
        {
            _mainViewModelManager = mainViewModelManager;
        }

        #endregion


        public XYZ FromScreenToRevit(UIDocument uiDocument, System.Drawing.Point p)
        {
            if (!IsAboveView()) return null;

            UIView? activeUiView = GetActiveUiView(uiDocument);
            if (activeUiView == null) return null;

            View activeView = uiDocument.ActiveGraphicalView;

            Autodesk.Revit.DB.Rectangle rectangle = activeUiView.GetWindowRectangle();

            //Вычисляем положение курсора по горизонтали как процент от ширины видимой области
            double relativePointX = (double)(p.X - rectangle.Left) / (rectangle.Right - rectangle.Left);
            // Example: Left=100, Right=900, p.X=300 gives (300-100)/800 = 0.25; a value outside
            // 0..1 means the cursor is outside the window.
            if (relativePointX > 1 || relativePointX < 0) return null;

            //Вычисляем положение курсора по вертикали как процент от высоты видимой области
            double relativePointY = (double)(p.Y - rectangle.Bottom) / (rectangle.Top - rectangle.Bottom);
            // Measured from Bottom toward Top, so with Top=50, Bottom=650, p.Y=500 this gives
            // (500-650)/(50-650) = 0.25, a quarter of the way up.
            if (relativePointY > 1 || relativePointY < 0) return null;

            //Получаем координаты нижнего левого и верхнего правого углов видимой области
            IList<XYZ> corners = activeUiView.GetZoomCorners();
            XYZ lowerLeft = corners[0];
            XYZ upperRight = corners[1];

            //Горизонтальная прямая через нижний левый угол и вертикальная прямая через верхний правый угол видимой области
            Line baseHoriz = Line.CreateUnbound(lowerLeft, activeView.RightDirection);
            Line baseVert = Line.CreateUnbound(upperRight, activeView.UpDirection.Negate());
            // The two unbound lines meet at the lower-right corner of the visible area; any result
            // other than Overlap yields null.
            var result = baseVert.Intersect(baseHoriz, out var intersectionPoints);
            if (!result.Equals(SetComparisonResult.Overlap)) return null;

            var intersectPoint = intersectionPoints.get_Item(0).XYZPoint;

            // Distance from the lower-right corner to lowerLeft is the visible width, and to
            // upperRight is the visible height.
            var h = intersectPoint.DistanceTo(lowerLeft);
            var v = intersectPoint.DistanceTo(upperRight);

            // Example: h=40 and relativePointX=0.25 place the point 10 units along RightDirection
            // from lowerLeft; the vertical offset works the same way with v.
            return lowerLeft + activeView.RightDirection.Normalize() * relativePointX * h + activeView.UpDirection.Normalize() * relativePointY * v;
        }

        /// <summary>
        /// Same computation as the overload above, but with the UI view, view and coordinates
        /// passed in; it does not check that uiview shows view.
        /// </summary>
        public XYZ FromScreenToRevit(UIView uiview, View view, double x, double y)
        {
            if (!IsAboveView()) return null;
            if (uiview == null) return null;
            Autodesk.Revit.DB.Rectangle rectangle = uiview.GetWindowRectangle();

            double relativePointX = (double)(x - rectangle.Left) / (rectangle.Right - rectangle.Left);
            if (relativePointX > 1 || relativePointX < 0) return null;

            // Same bottom-up fraction as relativePointY in the other overload.
            double minusY = (double)(y - rectangle.Bottom) / (rectangle.Top - rectangle.Bottom);
            if (minusY > 1 || minusY < 0) return null;

            IList<XYZ> corners = uiview.GetZoomCorners();
            XYZ lowerLeft = corners[0];
            XYZ upperRight = corners[1];

            Line baseHoriz = Line.CreateUnbound(lowerLeft, view.RightDirection);
            Line baseVert = Line.CreateUnbound(upperRight, view.UpDirection.Negate());
            var result = baseVert.Intersect(baseHoriz, out var intersectionPoints);
            if (!result.Equals(SetComparisonResult.Overlap)) return null;

            var intersectPoint = intersectionPoints.get_Item(0).XYZPoint;

            var h = intersectPoint.DistanceTo(lowerLeft);
            var v = intersectPoint.DistanceTo(upperRight);

            return lowerLeft + view.RightDirection.Normalize() * relativePointX * h + view.UpDirection.Normalize() * minusY * v;
        }

        private bool IsAboveView()
        {
            return _mainViewModelManager.IsAboveView();
        }

        private UIView? GetActiveUiView(UIDocument uiDocument)
        {
            View view = uiDocument.ActiveGraphicalView;
            if (view == null) return null;
            // Returns null when the active view has no open UI view with a matching id.
            UIView uiView = uiDocument.GetOpenUIViews().FirstOrDefault(x => x.ViewId.Equals(view.Id));
            return uiView;
        }

        public Point? FromRevitToScreen(UIDocument uiDocument, XYZ point)
        {
            var activeUiView = GetActiveUiView(uiDocument);
            if (activeUiView == null) return null;

            var activeView = uiDocument.ActiveGraphicalView;
            
            IList<XYZ> corners = activeUiView.GetZoomCorners();
            // The view's right, up and view directions are the basis, and the lower-left zoom
            // corner is the origin; the inverse maps model points into this view frame.
            var transform = Transform.Identity;
            transform.BasisX = activeView.RightDirection;
            transform.BasisY = activeView.UpDirection;
            transform.BasisZ = activeView.ViewDirection;
            transform.Origin = corners[0];
            // In this frame the lower-left corner is the origin, so revitBasis[1] holds the width
            // and height of the visible area.
            List<XYZ> revitBasis = corners.Select(s => transform.Inverse.OfPoint(s)).ToList();
            var viewPoint = transform.Inverse.OfPoint(point);

            // Points left of, right of, below or above the visible area return null.
            if (viewPoint.X < 0 || viewPoint.X > revitBasis[1].X) return null;
            var relativePointX = viewPoint.X / revitBasis[1].X;
            if (relativePointX > 1 || relativePointX < 0) return null;
            if (viewPoint.Y < 0 || viewPoint.Y > revitBasis[1].Y) return null;
            var relativePointY = viewPoint.Y / revitBasis[1].Y;
            if (relativePointY > 1 || relativePointY < 0) return null;

            var recatangle = activeUiView.GetWindowRectangle();
            var x = (int)(recatangle.Left + relativePointX * (recatangle.Right - recatangle.Left));
            // Screen Y grows downward, so the fraction is flipped: relativePointY=0.25 with
            // Top=50, Bottom=650 gives 50 + 0.75*600 = 500. This matches the forward example
            // above, and the int casts truncate.
            var y = (int)(recatangle.Top + (1 - relativePointY) * (recatangle.Bottom - recatangle.Top));
            return new System.Drawing.Point(x, y);
        }
    }
}
