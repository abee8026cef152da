/*
 * Works out once at start-up which newer API features the running Revit offers, then answers later
 * queries from stored flags. Init parses the version number as an integer and takes the second
 * dot-separated part of the build string as the build number. It then compares both against fixed
 * thresholds. The query methods return the flags as Init last set them, and all of them are false
 * until Init has run.
 */
using System;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.UI;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.VersionCheckerNS
{
    public class VersionChecker : IApiAvailability
    {
        private bool _isDeleteAvailable;
        private bool _isPluralAddingPointsAvailable;
        private bool _isNewCurveIntersectionFeatureAvailable;


        public VersionChecker()
        {
        }


        /// <summary>
        /// All flags reset to false first, so a version that fails to parse leaves every feature
        /// off; a build that fails to parse counts as 0.
        /// </summary>
        public void Init(UIControlledApplication uiApplication)
        {
            _isDeleteAvailable = false;
            _isPluralAddingPointsAvailable = false;
            _isNewCurveIntersectionFeatureAvailable = false;
            int? versionNumber = GetVersionNumber(uiApplication);
            if (versionNumber == null)
            {
                return;
            }

            int buildNumber = GetBuildNumber(uiApplication) ?? 0;

            _isDeleteAvailable = IsDeleteThrowAPIAvailable(versionNumber.Value,
                buildNumber);
            _isPluralAddingPointsAvailable =
                IsPluralAddingPointsAvailable(versionNumber.Value,
                buildNumber);
            _isNewCurveIntersectionFeatureAvailable = IsNewCurveIntersectionMethodAvailable(versionNumber.Value);
        }


        private bool IsNewCurveIntersectionMethodAvailable(int version)
        {
            // Only versions after 2025 pass; 2025 itself gives false.
            return version > 2025;
        }


        private bool IsPluralAddingPointsAvailable(int version, int build)
        {
            // Versions before 2024 are off and versions after 2024 are on. Within 2024, only build
            // parts above 1 qualify: 2 passes, while 0 and 1 do not.
            if (version < 2024)
            {
                return false;
            }

            if (version > 2024)
            {
                return true;
            }

            return build > 1;
        }


        private bool IsDeleteThrowAPIAvailable(int version, int build)
        {
            if (version < 2024)
            {
                return false;
            }

            if (version > 2024)
            {
                return true;
            }

            // Within 2024, any build part above 0 qualifies, one step lower than the threshold for
            // adding several points at once.
            return build > 0;
        }


        private int? GetVersionNumber(UIControlledApplication a)
        {
            // Invariant culture keeps parsing independent of the user's regional settings.
            bool success = int.TryParse(a.ControlledApplication.VersionNumber,
                NumberStyles.Any, CultureInfo.InvariantCulture,
                out int version);
            return success ? version : (int?)null;
        }


        private int? GetBuildNumber(UIControlledApplication a)
        {
            string[] versions = a.ControlledApplication
                .VersionBuild.Split('.');
            // A build string without a dot gives null, which Init turns into build 0; for example,
            // "24.1.0" splits into 24, 1 and 0 and gives build 1.
            if (versions.Length < 2)
            {
                return null;
            }

            bool success = int.TryParse(versions[1], NumberStyles.Integer,
                CultureInfo.InvariantCulture,
                out int build);
            return success ? build : (int?)null;
        }


        public bool IsDeleteThrowAPIAvailable()
        {
            return _isDeleteAvailable;
        }


        public bool IsPluralAddingPointsAvailable()
        {
            return _isPluralAddingPointsAvailable;
        }


        public bool IsNewCurveIntersectionMethodAvailable()
        {
            return _isNewCurveIntersectionFeatureAvailable;
        }
    }
}
