/*
 * Maps a screen pixel inside the active view's window to a model point. It takes the pixel's
 * fractional position across the window and lays that fraction over the view's zoom rectangle. It
 * returns null when the pixel is off the window or when the corner intersection cannot be found.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CurbRampCreator.PressKeyNS
{
    /// <summary>
    /// Revit 좌표계와 화면 좌표계 사이의 변환을 처리하는 유틸리티 클래스
    /// </summary>
    public static class WindowCoordinateTransformer
    {
        /// <summary>
        /// 화면 좌표를 Revit 좌표계로 변환
        /// </summary>
        public static XYZ FromScreenToRevit(Autodesk.Revit.UI.UIDocument uiDocument, System.Drawing.Point p)
        {
            Rectangle wRect;
            XYZ tl = null;
            Autodesk.Revit.UI.UIView uiview = GetActiveUIView(uiDocument);
            var view3D = uiDocument.ActiveGraphicalView;
            wRect = uiview.GetWindowRectangle();

            // 경계 확인
            double dX = (double)(p.X - wRect.Left) / (wRect.Right - wRect.Left);
            // dX is the fraction of the window width measured from the left edge; any value
            // outside 0 to 1 means the pixel is off the window.
            if (dX > 1 || dX < 0) return null;

            // dY is measured from the bottom edge, so screen Y, which grows downward, becomes a
            // fraction that grows upward: p.Y at Bottom gives 0 and at Top gives 1.
            double dY = (double)(p.Y - wRect.Bottom) / (wRect.Top - wRect.Bottom);
            if (dY > 1 || dY < 0) return null;

            // 정확한 줌 모서리 얻기
            IList<XYZ> corners = uiview.GetZoomCorners();
            XYZ lowerLeft = corners[0];
            XYZ upperRight = corners[1];

            // 모서리에서 3D 뷰 방향으로 선 생성
            Line horizontalLine = Line.CreateUnbound(lowerLeft, view3D.RightDirection);
            // A line from the lower-left corner along the right direction meets a line from the
            // upper-right corner going down at the lower-right zoom corner. The distances from
            // that point to the two given corners are therefore the view's width and height.
            Line verticalLine = Line.CreateUnbound(upperRight, view3D.UpDirection.Negate());
            var appVersion = Convert.ToInt32(uiDocument.Document.Application.VersionNumber);
            // The application version number decides which GeomUtils intersection helper is
            // called.
            if (appVersion < 2027)
            {
                tl = CurbRampCreator.Common.GeomUtils.GetIntersectionPointLegacy(verticalLine, horizontalLine);
            }
            else
            {
                tl = CurbRampCreator.Common.GeomUtils.GetIntersectionPoint(verticalLine, horizontalLine);
            }

            // 선 사이의 교차점 결정
            if (tl == null)
            {
                return null; // 기본값, 실패 시
            }

            // 입력 점 계산
            double diagH = tl.DistanceTo(lowerLeft);
            double diagV = tl.DistanceTo(upperRight);

            // For example, dX 0.5 and dY 0.25 on a 40 by 20 view land 20 units right of and 5
            // units up from the lower-left corner.
            return lowerLeft
              + view3D.RightDirection.Normalize() * dX * diagH
              + view3D.UpDirection.Normalize() * dY * diagV;
        }

        private static Autodesk.Revit.UI.UIView GetActiveUIView(Autodesk.Revit.UI.UIDocument a)
        {
            View activeView = a.ActiveGraphicalView;
            // Matches the open UI views by view id and yields null when none belongs to the active
            // view.
            return a.GetOpenUIViews().FirstOrDefault(r => r.ViewId == activeView.Id);

        }

    }
}
