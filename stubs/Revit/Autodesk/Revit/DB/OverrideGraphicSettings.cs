// Stand-in for the host (Revit API): how a view draws an element instead of its defaults.

namespace Autodesk.Revit.DB
{
    public class OverrideGraphicSettings
    {
        public bool Halftone { get; private set; }

        public OverrideGraphicSettings SetHalftone(bool halftone)
        {
            Halftone = halftone;
            return this;
        }

        public OverrideGraphicSettings SetSurfaceTransparency(int transparency)
        {
            Transparency = transparency;
            return this;
        }

        public int Transparency { get; private set; }
    }
}
