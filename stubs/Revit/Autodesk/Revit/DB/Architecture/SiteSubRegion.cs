// Stand-in for the host (Revit API): a subregion of a topography surface: its boundary loops, held by a topography surface element of its own.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Architecture
{
    public class SiteSubRegion
    {
        private readonly List<CurveLoop> _boundary;

        private SiteSubRegion(IList<CurveLoop> boundary, ElementId hostId, TopographySurface surface)
        {
            _boundary = boundary.ToList();
            HostId = hostId;
            TopographySurface = surface;
        }

        public static SiteSubRegion Create(Document document, IList<CurveLoop> curveLoops, ElementId hostTopoSurfaceId)
        {
            if (!(document.GetElement(hostTopoSurfaceId) is TopographySurface))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The host is not a topography surface.");
            var surface = document.AddElement(new TopographySurface());
            var subRegion = new SiteSubRegion(curveLoops, hostTopoSurfaceId, surface);
            surface.SetSubRegion(subRegion);
            return subRegion;
        }

        public IList<CurveLoop> GetBoundary() => _boundary.ToList();

        /// <summary>Whether the loops can bound a subregion: at least one loop, each closed.</summary>
        public static bool IsValidBoundary(IList<CurveLoop> curveLoops) => curveLoops.Any() && curveLoops.All(l => !l.IsOpen());

        /// <summary>The topography surface the subregion lies on.</summary>
        public ElementId HostId { get; }

        /// <summary>The topography surface element that stands for the subregion.</summary>
        public TopographySurface TopographySurface { get; }
    }
}
