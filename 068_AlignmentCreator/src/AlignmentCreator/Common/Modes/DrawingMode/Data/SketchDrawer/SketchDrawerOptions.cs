using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace AlignmentCreator.Common.Modes.DrawingMode.Data.SketchDrawer
{
    public class SketchDrawerOptions
    {
        /// <summary>
        /// Elevation sets the height of the horizontal sketch plane through (0, 0, Elevation).
        /// </summary>
        public double Elevation { get; set; } = 0;
        public List<Curve> IniCurves { get; set; } = new List<Curve>();
        /// <summary>
        /// Feeds AddSequencesManagerInitialState when the manager is built.
        /// </summary>
        public bool AutoStart { get; set; } = true;
    }
}
