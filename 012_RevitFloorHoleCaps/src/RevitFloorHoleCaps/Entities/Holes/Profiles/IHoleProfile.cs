/*
 * Describes a hole as an outer CurveArray, opening arrays and an elevation. A profile can be
 * transformed, offset within a document (MakeOffset reports success), and can yield curve loops
 * either for the element or for its base.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.Holes.Profiles
{
    public interface IHoleProfile
    {
        CurveArray Profile { get; }

        IEnumerable<CurveArray> Openings { get; }

        double Elevation { get; }

        HoleProfile Transform(Transform transform);

        bool MakeOffset(Document doc, double offset);

        IList<IHoleProfile> OffsettedHoleProfiles { get; }

        IList<CurveLoop> GetCurveLoopsForElement();

        double Offset { get; }

        IList<CurveLoop> GetBaseCurveLoops();
    }
}
