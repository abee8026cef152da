/*
 * Immutable pair of a profile width and a ProfileSide; ProfileInfoPair compares two of these as
 * current and saved state.
 */
using PasteCurb.Common.Enumerations;

namespace PasteCurb.Common.DTOClasses
{
    public class ProfileInfo
    {
        private readonly double _currentWidth;
        private readonly ProfileSide _currentSide;

        public ProfileInfo(double currentWidth, ProfileSide currentSide)
        {
            _currentWidth = currentWidth;
            _currentSide = currentSide;
        }

        public double Width => _currentWidth;
        public ProfileSide Side => _currentSide;
    }
}
