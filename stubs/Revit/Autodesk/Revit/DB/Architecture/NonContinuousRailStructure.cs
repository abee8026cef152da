// Stand-in for the host (Revit API): the rails of a railing type.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Architecture
{
    public class NonContinuousRailStructure
    {
        private readonly List<NonContinuousRailInfo> _rails = new List<NonContinuousRailInfo>();

        public NonContinuousRailInfo AddNonContinuousRail(string name, double height, double offset)
        {
            var rail = new NonContinuousRailInfo { Name = name, Height = height, Offset = offset };
            _rails.Add(rail);
            return rail;
        }

        /// <summary>Stand-in only: a copy, for a duplicated type.</summary>
        internal NonContinuousRailStructure Copy()
        {
            var copy = new NonContinuousRailStructure();
            copy._rails.AddRange(_rails.Select(r => new NonContinuousRailInfo { Name = r.Name, Height = r.Height, Offset = r.Offset, ProfileId = r.ProfileId }));
            return copy;
        }

        public NonContinuousRailInfo GetNonContinuousRail(int index) => _rails[index];

        public int GetNonContinuousRailCount() => _rails.Count;

        /// <summary>Any element id can be a rail's profile here, but not the invalid id.</summary>
        public bool IsValidNonContinuousRailProfile(ElementId profileId) => profileId != null && profileId != ElementId.InvalidElementId;

        public void RemoveNonContinuousRail(int index) => _rails.RemoveAt(index);
    }
}
