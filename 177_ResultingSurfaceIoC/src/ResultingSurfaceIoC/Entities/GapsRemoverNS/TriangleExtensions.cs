using System.Linq;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC.Entities.GapsRemoverNS
{
    internal static class TriangleExtensions
    {
        /// <summary>
        /// The triangle laid flat at elevation 0, where the gap remover tests its crossings; null where it has no area in
        /// plan.
        /// </summary>
        public static ITriangle fromRevit(this ITriangle triangle)
        {
            var plan = new SurfaceTriangle(triangle.Points.Select(x => new GeometryHelpers().EnvPointWithElevation(x, 0d)).ToList());
            return plan.IsValid() && !plan.IsCollinear() ? plan : null;
        }
    }
}
