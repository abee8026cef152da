using System.Collections.Generic;
using Autodesk.Revit.DB;
using ArrangeWalls.BL.Arrange.Data;

namespace ArrangeWalls.BL
{
    /// <summary>
    /// Settings for one wall arrangement run. All numeric values default to 0.
    /// </summary>
    public class ArrangeData
    {
        public double MinimumHeight {  get; set; } = 0;
        /// <summary>
        /// How wide or deep the wall should be. Also with respect to how much it will merge with parallel wall lines
        /// </summary>
        public double Depth { get; set; } = 0;
        public double StepOffset { get; set; } = 0;
        /// <summary>
        /// StepOffset and StepRoundOff start at 0.
        /// </summary>
        public double StepRoundOff { get; set; } = 0;
        public bool IsLengthPatternEnabled { get; set; } = false;
        /// <summary>
        /// Maximum allowable length of the walls.
        /// When applying the pattern, this is just how long it will stretch to
        /// </summary>
        public double MainPart {  get; set; } = 0;
        /// <summary>
        /// Total offset left from all offsets.
        /// In case the pattern or the last wall does not match up.
        /// </summary>
        public double LeftOver { get; set; } = 0;

        /// <summary>
        /// The distance between the first wall and its reference
        /// </summary>
        public double DistanceToReference { get; set; } = 0;
        /// <summary>
        /// This software have two kind of options
        /// 1. Arrange the walls by specifying the level ranges (Automatic selection) hence this is false
        /// 2. Arrange the walls by pick selecting the walls themselves (Manual selection) hence this is true
        /// </summary>
        public bool IsManualSelection { get; set; } = false;

        public List<BuiltInCategory> TargetCategories { get; set; } = new List<BuiltInCategory>();
        /// <summary>
        /// Pairs each starting wall with the wall it is measured from, matching
        /// DistanceToReference.
        /// </summary>
        public List<(ElementId wallStart, ElementId wallReference)> TargetElements { get; set; }
            = new List<(ElementId, ElementId)>();

        /// <summary>
        /// Off by default.
        /// </summary>
        public bool AnalyzeLinks { get; set; } = false;
    }
}
