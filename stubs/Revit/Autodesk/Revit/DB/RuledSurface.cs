// Stand-in for the host (Revit API): the surface swept by a straight line between two curves.
namespace Autodesk.Revit.DB
{
    public class RuledSurface : Surface
    {
        private RuledSurface(Curve profileCurve1, Curve profileCurve2)
        {
            ProfileCurve1 = profileCurve1;
            ProfileCurve2 = profileCurve2;
        }

        public static RuledSurface Create(Curve profileCurve1, Curve profileCurve2) => new RuledSurface(profileCurve1, profileCurve2);

        public Curve ProfileCurve1 { get; }

        public Curve ProfileCurve2 { get; }
    }
}
