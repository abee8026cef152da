using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace UntilRevit2020
{
    /// <summary>
    /// Calls of the host API before version 2021.
    /// </summary>
    public static partial class RevitApiOverrideUntil2020
    {
        /// <summary>
        /// The host API before 2021 holds no color options: callers read the settings file instead.
        /// </summary>
        public static (Color, Color, bool) GetHighlightSettings(Application app)
        {
            throw new NotSupportedException("The host API before 2021 holds no color options.");
        }
    }
}
