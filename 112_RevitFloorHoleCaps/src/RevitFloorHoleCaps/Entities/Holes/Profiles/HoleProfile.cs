/*
 * Holds one hole: an outer profile, its openings as curve arrays, and an optional set of offset
 * results. After a successful MakeOffset, GetCurveLoopsForElement returns the loops of the offset
 * profiles instead of the base loops. Transform builds an independent copy rather than changing
 * this instance.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.IoC;
using RevitFloorHoleCaps.Utils.Extensions.GeometricElementExtensions;

namespace RevitFloorHoleCaps.Entities.Holes.Profiles
{
    public class HoleProfile : IHoleProfile
    {
        private readonly List<CurveArray> _openingsCurveArray = new List<CurveArray>();
        private readonly CurveArray _profileCurveArrays;
        private double _offset;
        private IList<IHoleProfile> _offsettedHoleProfiles = new List<IHoleProfile>();

        public HoleProfile(CurveArray profile)
        {
            _profileCurveArrays = profile;
        }

        public CurveArray Profile => _profileCurveArrays;

        public IEnumerable<CurveArray> Openings => _openingsCurveArray;

        /// <summary>
        /// Height is read from the start point of the first profile curve, so the profile must not
        /// be empty.
        /// </summary>
        public double Elevation => Profile[0].GetEndPoint(0).Z;

        public void AddOpening(CurveArray opening)
        {
            _openingsCurveArray.Add(opening);
        }

        /// <summary>
        /// Every profile and opening curve is copied through CreateTransformed into a new
        /// HoleProfile. The offset state is not carried over.
        /// </summary>
        public HoleProfile Transform(Transform transform)
        {
            var newProfile = new CurveArray();
            Profile.Cast<Curve>().Select(curve => curve.CreateTransformed(transform)).ToList().ForEach(newProfile.Append);
            var holeProfile = new HoleProfile(newProfile);
            Openings.ToList().ForEach(x =>
                holeProfile.AddOpening(Enumerable.Cast<Curve>(x).Select(curve => curve.CreateTransformed(transform))
                    .CreateArray()));

            return holeProfile;
        }

        /// <summary>
        /// The offset value is stored before the attempt, so it changes even when offsetting fails.
        /// On an empty result the method returns false and leaves any earlier offset profiles in
        /// place.
        /// </summary>
        public bool MakeOffset(Document doc, double offset)
        {
            setOffset(offset);

            var offsetter = IoCContainer.ResolveMain<HoleOffsetter>();
            var loop_offsets = offsetter.Offset(doc, Profile, _openingsCurveArray, offset);

            if (!loop_offsets.Any())
                return false;

            setHoleProfiles(loop_offsets);
            return true;
        }

        public IList<IHoleProfile> OffsettedHoleProfiles => _offsettedHoleProfiles;

        private void setHoleProfiles(IList<IHoleProfile> loop_offsets)
        {
            _offsettedHoleProfiles = loop_offsets;
        }

        /// <summary>
        /// Recurses into the offset profiles and flattens their loops. Without offsets it returns
        /// the base loops.
        /// </summary>
        public IList<CurveLoop> GetCurveLoopsForElement()
        {
            if (_offsettedHoleProfiles.Any())
                return _offsettedHoleProfiles.SelectMany(holeProfile => holeProfile.GetCurveLoopsForElement()).ToList();

            return GetBaseCurveLoops();
        }

        public double Offset => _offset;

        private void setOffset(double offset)
        {
            _offset = offset;
        }

        /// <summary>
        /// The outer profile is always the first loop in the list, followed by the openings in the
        /// order they were added.
        /// </summary>
        public IList<CurveLoop> GetBaseCurveLoops()
        {
            var profile = CurveLoop.Create(Profile.Cast<Curve>().ToList());
            var openings = _openingsCurveArray
                .Select(c => c.Cast<Curve>().ToList())
                .Select(CurveLoop.Create);

            var list = new List<CurveLoop> { profile };
            openings.ToList().ForEach(list.Add);
            return list;
        }
    }
}
