/*
 * A node in the containment tree built from a floor's face loops. AddNested links a child to its
 * parent and sets its depth to one more than the parent's. Even depth marks material and odd depth
 * marks a hole. CreateHoleProfile turns a node into a HoleProfile with only its direct children as
 * openings.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.Holes.Profiles
{
    public class NestedProfile
    {
        private int _level;
        private NestedProfile _parent;
        private readonly List<NestedProfile> _nestedProfiles = new List<NestedProfile>();
        private readonly CurveLoop _profile;

        public NestedProfile(CurveLoop curveLoop)
        {
            _profile = curveLoop;
        }

        public NestedProfile Parent => _parent;

        private void setParent(NestedProfile parent)
        {
            _parent = parent;
        }

        public CurveLoop Profile => _profile;

        public IEnumerable<NestedProfile> NestedProfiles => _nestedProfiles;

        public bool IsSolid()
        {
            return (_level & 1) == 0; // четные - непустое тело
        }

        /// <summary>
        /// The containment test in the factory uses this start point of the first curve as the
        /// loop's representative point.
        /// </summary>
        public XYZ GetPoint()
        {
            return Profile.First().GetEndPoint(0);
        }

        /// <summary>
        /// Depth is set here and is not recalculated later, so a parent must receive its own parent
        /// before it takes children.
        /// </summary>
        public void AddNested(NestedProfile profile)
        {
            profile._level = _level + 1;
            profile.setParent(this);
            _nestedProfiles.Add(profile);
        }

        /// <summary>
        /// Grandchildren are not added here. For A ⊃ B ⊃ C, A gets opening B, and C, at even level
        /// 2, becomes a separate profile.
        /// </summary>
        public HoleProfile CreateHoleProfile()
        {
            var holeProfile = new HoleProfile(CreateCurveArray(Profile));
            foreach (var nested in NestedProfiles)
            {
                holeProfile.AddOpening(CreateCurveArray(nested.Profile));
            }

            return holeProfile;
        }

        private static CurveArray CreateCurveArray(CurveLoop loop)
        {
            var curves = new CurveArray();
            foreach (var curve in loop)
            {
                curves.Append(curve);
            }
            return curves;
        }
    }
}
