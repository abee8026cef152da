/*
 * Holds one profile loop tied to a station value, along with an optional corner loop and a
 * duplicated flag. It is a plain holder with no logic of its own.
 */
using Autodesk.Revit.DB;
using System.Diagnostics;

namespace AlignmentCreator.Common.Modes.CrossSectionsMode.Data
{

    public class StationProfile
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private CurveLoop cornerProfile;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private CurveLoop profile;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isDuplicated = false;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private double station = 0;
        /// <summary>
        /// The corner loop defaults to null and the flag to false, so callers can pass only a
        /// station and a profile.
        /// </summary>
        public StationProfile(double station, CurveLoop profile, CurveLoop cornerProfile = null, bool isDuplicated = false)
        {
            Station = station;
            Profile = profile;
            CornerProfile = cornerProfile;
            IsDuplicated = isDuplicated;
        }

        public bool IsDuplicated
        {
            set => isDuplicated = value;
            get => isDuplicated;
        }

        public double Station
        {
            set => station = value;
            get => station;
        }

        public CurveLoop CornerProfile
        {
            set => cornerProfile = value;
            get => cornerProfile;
        }

        public CurveLoop Profile
        {
            set => profile = value;
            get => profile;
        }
    }
}
