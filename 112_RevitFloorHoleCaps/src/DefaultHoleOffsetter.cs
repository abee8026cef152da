using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.Entities.Holes.Profiles;

namespace RevitFloorHoleCaps
{
    /// <summary>
    /// Tries each offsetter in turn: first the loop offset of each outline, then the union of all
    /// outlines inflated together; the first non-empty result wins.
    /// </summary>
    internal sealed class DefaultHoleOffsetter : HoleOffsetter
    {
        private readonly IList<HoleOffsetter> offsetters = new List<HoleOffsetter>
        {
            new HoleProfileBuilder(),
            new HoleProfileGenerator()
        };

        public IList<IHoleProfile> Offset(Document document, CurveArray profile, IList<CurveArray> openings, double distance)
        {
            foreach (var offsetter in offsetters)
            {
                var result = offsetter.Offset(document, profile, openings, distance);
                if (result != null && result.Any())
                {
                    return result;
                }
            }

            return new List<IHoleProfile>();
        }
    }
}
