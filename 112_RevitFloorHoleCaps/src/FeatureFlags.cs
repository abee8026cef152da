using Autodesk.Revit.UI;

namespace RevitFloorHoleCaps
{
    /// <summary>
    /// The version of the running host, which decides what the tool may use.
    /// </summary>
    internal interface FeatureFlags
    {
        void ReadVersion(UIApplication app);

        /// <summary>
        /// The host's version, or null before ReadVersion or when it is not a number.
        /// </summary>
        int? Version();

        /// <summary>
        /// True from 2024 on, where the host has toposolids and transparent materials.
        /// </summary>
        bool SupportTransparency();

        /// <summary>
        /// Whether lengths are read in feet, the host's internal length unit.
        /// </summary>
        bool GetDefaultUnit();
    }
}
