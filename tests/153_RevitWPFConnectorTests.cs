using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using RevitWPFConnector.Common;
using RevitWPFConnector.Common.DirectContext;
using RevitWPFConnector.Common.Extensions;
using RevitWPFConnector.Common.Hooks;
using RevitWPFConnector.Geometry.Triangulation.PolygonEarCutting;
using SharpDX;
using Xunit;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;

namespace EnvLoader.Tests
{
    // 077 and 153 (RevitWPFConnector): one library; its classes are built from 153 where it holds them.
    public class RevitWPFConnectorTests
    {
        // A plan view whose window shows the model from (-50, -25) to (50, 25) on the screen from (300, 200) to (1900, 1000).
        private static (Document doc, UIView uiView) PlanWithOpenView()
        {
            var doc = new Document();
            doc.ActiveView = doc.AddElement(new ViewPlan { ViewType = ViewType.FloorPlan });
            return (doc, new UIDocument(doc).GetOpenUIViews().Single());
        }

        private static void AssertNear(Point expected, Point actual)
        {
            Assert.Equal(expected.X, actual.X, 6);
            Assert.Equal(expected.Y, actual.Y, 6);
        }

        [Fact]
        public void ModelAndScreenPointsMapBothWays()
        {
            var (doc, uiView) = PlanWithOpenView();
            var corners = uiView.GetZoomCorners();
            var screen = new Rect(300, 200, 1600, 800);

            // The view's bottom-left corner is the window's bottom-left, the top-right its top-right.
            AssertNear(new Point(300, 1000), CoordinationUtils.TransformToScreenPoint(corners, screen, doc.ActiveView, corners[0]));
            AssertNear(new Point(1900, 200), CoordinationUtils.TransformToScreenPoint(corners, screen, doc.ActiveView, corners[1]));

            var point = new XYZ(10, 5, 0);
            var back = CoordinationUtils.TransformToRevitPoint(doc, uiView, CoordinationUtils.TransformToScreenPoint(corners, screen, doc.ActiveView, point));
            Assert.True(back.IsAlmostEqualTo(point));
            // Outside the window there is no model point; with an elevation the point lies at that height.
            Assert.Null(CoordinationUtils.TransformToRevitPoint(doc, uiView, new Point(200, 500)));
            Assert.Equal(3, CoordinationUtils.TransformToRevitPoint(doc, uiView, new Point(1100, 600), 3).Z, 9);
        }

        [Fact]
        public void RayParallelToThePlaneMeetsNothing()
        {
            Assert.Null(CoordinationUtils.IntersectRayWithPlane(XYZ.Zero, XYZ.BasisX, XYZ.BasisZ, new XYZ(0, 0, 5)));
            Assert.True(new XYZ(1, 2, 5).IsAlmostEqualTo(CoordinationUtils.IntersectRayWithPlane(new XYZ(1, 2, 0), XYZ.BasisZ, XYZ.BasisZ, new XYZ(0, 0, 5))));
        }

        [Fact]
        public void PreviewSwapsXAndYBothWays()
        {
            // The preview's camera swaps X and Y (ViewportFitter), so every conversion must: the selectors' results rely on it.
            var point = new XYZ(1, 2, 3);
            Assert.Equal(new Vector3(2, 1, 3), point.ToVector3());
            Assert.True(point.ToVector3().ToXYZ().IsAlmostEqualTo(point));
        }

        [Fact]
        public void RectanglesShrinkAndGrowAroundTheirCentre()
        {
            var view = new Autodesk.Revit.DB.Rectangle(100, 50, 300, 150);
            Assert.Equal(new Rect(100, 50, 200, 100), view.ToRect(true));
            Assert.Equal(new Rect(101, 51, 198, 98), view.ToRect(false));

            var rect = new Rect(0, 0, 100, 50);
            // A 20 by 10 box centred anywhere in the shrunk rectangle stays inside the original.
            Assert.Equal(new Rect(10, 5, 80, 40), rect.SetOffsetInside(20, 10));
            Assert.Equal(new Rect(-3, -3, 106, 56), rect.SetOffsetOutside(3, 3));
            Assert.True(rect.IsInsideRectangle(new Point(100, 50)));
            Assert.False(rect.IsInsideRectangle(new Point(101, 25)));
        }

        [Fact]
        public void DistinctXYKeepsTheFirstOfPointsSharingAPlanPosition()
        {
            var points = new[] { new Vector3(1, 1, 0), new Vector3(1.0001f, 1, 5), new Vector3(2, 1, 0) };
            Assert.Equal(new[] { new Vector3(1, 1, 0), new Vector3(2, 1, 0) }, points.DistinctXY(3));
        }

        [Fact]
        public void BoxCornersFollowTheBoxTransform()
        {
            var box = new BoundingBoxXYZ { Min = XYZ.Zero, Max = new XYZ(1, 2, 3), Transform = Transform.CreateTranslation(new XYZ(10, 0, 0)) };
            Assert.Equal(8, box.GetPoints(false).Count());
            Assert.Equal(10, box.GetPoints(true).Min(p => p.X), 9);
            Assert.Equal(11, box.GetPoints(true).Max(p => p.X), 9);
        }

        [Fact]
        public void EarCuttingCoversAConcaveOutlineInEitherWinding()
        {
            // An L: six corners, four triangles, area 3.
            var outline = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(2, 1, 0), new Vector3(1, 1, 0), new Vector3(1, 2, 0), new Vector3(0, 2, 0) };
            foreach (var points in new[] { outline, Enumerable.Reverse(outline).ToList() })
            {
                var triangles = new PolygonEarCuttingManager(points).Triangulate();
                Assert.Equal(4, triangles.Count);
                var area = triangles.Sum(t => Math.Abs((points[t[1]].X - points[t[0]].X) * (points[t[2]].Y - points[t[0]].Y) - (points[t[1]].Y - points[t[0]].Y) * (points[t[2]].X - points[t[0]].X)) / 2);
                Assert.Equal(3, area, 5);
            }

            // Points on one line have no area: nothing to triangulate.
            Assert.Empty(new PolygonEarCuttingManager(new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(2, 0, 0) }).Triangulate());
        }

        [Fact]
        public void DirectContextServerIsRegisteredAndActivatedOnce()
        {
            var service = (MultiServerService)ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.DirectContext3DService);
            var server = new Direct3DServer();
            var calls = 0;
            server.SetRenderCallback(() => calls++);

            DirectContext3dRegistration.RegisterServer(server);
            DirectContext3dRegistration.RegisterServer(server);
            Assert.Single(service.GetActiveServerIds(), id => id == server.GetServerId());
            server.RenderScene(new View(), DisplayStyle.Shading);
            Assert.Equal(1, calls);

            DirectContext3dRegistration.UnregisterServer(server);
            Assert.DoesNotContain(server.GetServerId(), service.GetRegisteredServerIds());
            Assert.DoesNotContain(server, DirectContext3dRegistration.DirectContext3DServers);
        }

        [Fact]
        public void DirectContextServerHasNoBoundsForAViewWithoutABox()
        {
            Assert.Null(new Direct3DServer().GetBoundingBox(new View()));
        }

        [Fact]
        public void TabReachesItsActionOnlyFromARegisteredWindow()
        {
            var hook = new KeyboardHookManager();
            var tabs = 0;
            hook.SetTabAction(() => tabs++);
            hook.Register(new List<IntPtr> { new IntPtr(7) });

            Assert.True(hook.HandleKey(0x09, true, new IntPtr(7)));
            Assert.False(hook.HandleKey(0x09, false, new IntPtr(7)));
            Assert.False(hook.HandleKey(0x41, true, new IntPtr(7)));
            Assert.False(hook.HandleKey(0x09, true, new IntPtr(8)));
            Assert.Equal(1, tabs);
            hook.Unregister();
        }
    }
}
