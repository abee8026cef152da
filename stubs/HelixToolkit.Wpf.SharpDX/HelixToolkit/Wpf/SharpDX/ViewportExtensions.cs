// HelixToolkit.Wpf.SharpDX stand-in: what a viewport's orthographic camera makes of screen and model points: the projection of a point, the point
// under the mouse on a plane, and the elements that the ray under the mouse meets (their bounds).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using global::SharpDX;
using Point = System.Windows.Point;

namespace HelixToolkit.Wpf.SharpDX
{
    public static class ViewportExtensions
    {
        public static IList<HitTestResult> FindHits(this Viewport3DX viewport, Point position)
        {
            var hits = new List<HitTestResult>();
            if (!TryGetRay(viewport, position, out var origin, out var direction)) return hits;
            var ray = new Ray(origin.ToVector3(), direction.ToVector3());
            foreach (var element in viewport.Items.OfType<Element3D>().SelectMany(Flatten))
            {
                if (!element.IsHitTestVisible || element.Visibility != Visibility.Visible) continue;
                var bounds = element.BoundsWithTransform;
                if (ray.Intersects(ref bounds, out Vector3 point))
                {
                    hits.Add(new HitTestResult { ModelHit = element, Geometry = (element as GeometryModel3D)?.Geometry, PointHit = point, Distance = Vector3.Distance(ray.Position, point) });
                }
            }

            return hits.OrderBy(h => h.Distance).ToList();
        }

        public static Point Project(this Viewport3DX viewport, Point3D point)
        {
            if (!(viewport.Camera is OrthographicCamera camera) || viewport.ActualWidth <= 0 || viewport.ActualHeight <= 0) return new Point(double.NaN, double.NaN);
            GetFrame(camera, out var look, out var up, out var right);
            var height = camera.Width * viewport.ActualHeight / viewport.ActualWidth;
            var offset = point - camera.Position;
            var x = viewport.ActualWidth / 2 + Vector3D.DotProduct(offset, right) / camera.Width * viewport.ActualWidth;
            var y = viewport.ActualHeight / 2 - Vector3D.DotProduct(offset, up) / height * viewport.ActualHeight;
            return new Point(x, y);
        }

        public static Point3D? UnProjectOnPlane(this Viewport3DX viewport, Point position, Point3D planePosition, Vector3D planeNormal)
        {
            if (!TryGetRay(viewport, position, out var origin, out var direction)) return null;
            var denominator = Vector3D.DotProduct(planeNormal, direction);
            if (Math.Abs(denominator) < 1e-12) return null;
            var t = Vector3D.DotProduct(planeNormal, planePosition - origin) / denominator;
            return origin + direction * t;
        }

        private static IEnumerable<Element3D> Flatten(Element3D element)
        {
            yield return element;
            if (element is GroupModel3D group)
            {
                foreach (var child in group.Children.SelectMany(Flatten)) yield return child;
            }
        }

        private static void GetFrame(OrthographicCamera camera, out Vector3D look, out Vector3D up, out Vector3D right)
        {
            look = camera.LookDirection;
            look.Normalize();
            right = Vector3D.CrossProduct(look, camera.UpDirection);
            right.Normalize();
            up = Vector3D.CrossProduct(right, look);
        }

        private static bool TryGetRay(Viewport3DX viewport, Point position, out Point3D origin, out Vector3D direction)
        {
            origin = new Point3D();
            direction = new Vector3D();
            if (!(viewport.Camera is OrthographicCamera camera) || viewport.ActualWidth <= 0 || viewport.ActualHeight <= 0) return false;
            GetFrame(camera, out direction, out var up, out var right);
            var height = camera.Width * viewport.ActualHeight / viewport.ActualWidth;
            origin = camera.Position
                     + right * ((position.X - viewport.ActualWidth / 2) / viewport.ActualWidth * camera.Width)
                     + up * ((viewport.ActualHeight / 2 - position.Y) / viewport.ActualHeight * height);
            return true;
        }
    }
}
