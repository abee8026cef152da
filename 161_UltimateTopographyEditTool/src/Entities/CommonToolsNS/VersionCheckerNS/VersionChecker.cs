/*
 * Decides from the running Revit version which of two API features the tool may use, and keeps the
 * answers in flags that the public getters read. Init must run first; until then both flags are
 * false. Releases newer than 2024 enable both features. For other releases the build string is
 * split on '_', and the number after the first underscore sets the flags.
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
         // Both flags are reset here, so every exit path below leaves a defined result.
         _isDeleteThrowAPIAvailable = false;
         _isPluralPointsAddingAvailable = false;

         if (IsHigherThan2024(uiApplication))
         {
            _isDeleteThrowAPIAvailable = true;
            _isPluralPointsAddingAvailable = true;
            return;
         }

         // Only parts[1] is used. For example, if it parses to 2, both flags become true; 1
         // enables only the delete API; 0 enables neither.
         var parts = uiApplication.ControlledApplication.VersionBuild.Split('_');
         if (parts.Length < 2)
            return;

         int? subversion = GetSubversion(parts[1]);
         if (subversion == null)
            return;

         _isDeleteThrowAPIAvailable = subversion > 0;
         _isPluralPointsAddingAvailable = subversion > 1;
      }

      private bool IsHigherThan2024(UIControlledApplication uiApplication)
      {
         // A version number that is not an integer counts as not newer than 2024, and Init then
         // falls back to the build string.
         if (!int.TryParse(uiApplication.ControlledApplication.VersionNumber, NumberStyles.Integer, CultureInfo.InvariantCulture, out int releaseYear))
            return false;

         return releaseYear > 2024;
      }

      private int? GetSubversion(string part)
      {
         // NumberStyles.Number also accepts surrounding spaces, a sign and group separators. Any
         // other text gives null, and both flags stay false.
         if (!int.TryParse(part, NumberStyles.Number, CultureInfo.InvariantCulture, out int subversion))
            return null;

         return subversion;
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
