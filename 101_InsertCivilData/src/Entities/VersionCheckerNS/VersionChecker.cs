/*
 * Reads Revit's version number at start-up and answers feature checks from it. Init must run
 * first. If the number doesn't parse as an integer, the version stays null and both checks return
 * false.
 */
using Autodesk.Revit.UI;
using System.Globalization;
using System.Linq;

namespace InsertCivilData.Entities.VersionCheckerNS
{
    internal class VersionChecker : IVersionChecker
    {
        private int? _version;
        public VersionChecker()
        {
        }
        public void Init(UIControlledApplication uiApplication)
        {
            _version = int.TryParse(uiApplication.ControlledApplication.VersionNumber, NumberStyles.Any, CultureInfo.InvariantCulture, out var r) 
            ? r : null;
        }

        public int? GetVersion()
        {
            return _version;
        }

        public bool ToposolidExists()
        {
            // Example: "2024" gives true and "2023" gives false.
            return _version.HasValue && _version.Value > 2023;
        }
        public bool NewCurveIntersectionMethodExists()
        {
            // True only for 2026 and later.
            return _version.HasValue && _version.Value > 2025;
        }
    }
}
