/*
 * Pairs the current and saved profile settings and reports whether, and how, they differ.
 */
using System;

namespace PasteCurb.Common.DTOClasses
{
    public class ProfileInfoPair
    {
        private readonly ProfileInfo _currentInfo;
        private readonly ProfileInfo _savedInfo;

        public ProfileInfoPair(ProfileInfo currentInfo, ProfileInfo savedInfo)
        {
            _currentInfo = currentInfo;
            _savedInfo = savedInfo;
        }

        public ProfileInfo CurrentInfo => _currentInfo;
        public ProfileInfo SavedInfo => _savedInfo;

        public bool AreEqual()
        {
            // Widths count as equal when they differ by less than 1e-05, so 2.000004 matches 2.0;
            // the sides must then also be equal.
            if (Math.Abs(CurrentInfo.Width - SavedInfo.Width) < 1e-05)
            {
                return CurrentInfo.Side.Equals(SavedInfo.Side);
            }

            return false;
        }

        /// <summary>
        /// Positive when the current width is larger: 3.0 current and 2.5 saved gives 0.5.
        /// </summary>
        public double WidthChange() => CurrentInfo.Width - SavedInfo.Width;

        public bool IsSideSame() => CurrentInfo.Side.Equals(SavedInfo.Side);
    }
}
