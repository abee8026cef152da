using System;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace UntilRevit2020
{
    /// <summary>
    /// Calls of the host API before version 2021.
    /// </summary>
    public static class RevitApiOverrideUntil2020
    {
        /// <summary>
        /// The host API before 2021 holds no color options: callers read the settings file instead.
        /// </summary>
        public static (Color, Color, bool) GetHighlightSettings(Application app)
        {
            throw new NotSupportedException("The host API before 2021 holds no color options.");
        }

        /// <summary>
        /// A floor of the type on the profile (the host's floor creation before 2021): on the highest level of its
        /// document at or below the profile, or the lowest level when none is.
        /// </summary>
        public static Floor CreateFloor(FloorType floorType, CurveArray profile, bool structural)
        {
            Document doc = floorType.Document;
            double z = profile.Cast<Curve>().Min(c => Math.Min(c.GetEndPoint(0).Z, c.GetEndPoint(1).Z));
            var levels = new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.Elevation).ToList();
            Level level = levels.LastOrDefault(l => l.Elevation <= z + 1e-9) ?? levels.FirstOrDefault();
            return doc.Create.NewFloor(profile, floorType, level, structural);
        }
    }
}
