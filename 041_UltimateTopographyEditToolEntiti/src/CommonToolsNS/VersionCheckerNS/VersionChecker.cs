/*
 * Sets two feature flags from the running Revit version when Init is called with the add-in's
 * controlled application. A VersionNumber above 2024 turns both flags on. Otherwise the second
 * underscore-separated field of VersionBuild is read as an integer subversion that decides each
 * flag. The two getters only return the stored flags, so both read false until Init has run.
 */
using Autodesk.Revit.UI;
using System;
using System.Globalization;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.VersionCheckerNS
{
    public class VersionChecker : IVersionChecker
    {
        private bool _isDeleteThrowAPIAvailable;
        private bool _isPluralPointsAddingAvailable;

        public void Init(UIControlledApplication uiApplication)
        {
            // Both flags are reset first, so a repeated Init cannot keep values from an earlier
            // call, and every early return below leaves them false.
            _isDeleteThrowAPIAvailable = false;
            _isPluralPointsAddingAvailable = false;

            if (IsHigherThan2024(uiApplication))
            {
                _isDeleteThrowAPIAvailable = true;
                _isPluralPointsAddingAvailable = true;
                return;
            }

            string[] parts = uiApplication.ControlledApplication.VersionBuild.Split('_', StringSplitOptions.None);
            // A build string with fewer than three fields is not trusted to carry a subversion, so
            // both flags stay off.
            if (parts.Length < 3)
            {
                return;
            }
            int? subversion = GetSubversion(parts[1]);
            if (!subversion.HasValue)
            {
                return;
            }
            // Worked example: subversion 0 enables neither flag, 1 enables only the delete flag,
            // and 2 or more enables both.
            _isDeleteThrowAPIAvailable = subversion > 0;
            _isPluralPointsAddingAvailable = subversion > 1;
        }
        private bool IsHigherThan2024(UIControlledApplication uiApplication)
        {
            int revitVersion;

            // A VersionNumber that is not a plain number counts as not above 2024, so the
            // build-string check below decides the flags.
            if (!int.TryParse(uiApplication.ControlledApplication.VersionNumber, NumberStyles.Number, CultureInfo.InvariantCulture, out revitVersion))
            {
                return false;
            }

            return revitVersion > 2024;
        }

        private int? GetSubversion(string part)
        {
            int value;

            if (!int.TryParse(part, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return null;
            }

            return value;
        }

        public bool IsDeleteThrowAPIAvailable()
        {
            return _isDeleteThrowAPIAvailable;
        }

        public bool IsPluralAddingPointsAvailable()
        {
            return _isPluralPointsAddingAvailable;
        }
    }
}
