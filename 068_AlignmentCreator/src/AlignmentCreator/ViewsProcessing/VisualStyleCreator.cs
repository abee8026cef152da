using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace AlignmentCreator.ViewsProcessing
{
    /// <summary>
    /// Line patterns of the edit mode's visuals.
    /// </summary>
    internal static class VisualStyleCreator
    {
        private const string GuideLinesPatternName = "AlignmentCreator Guide Lines";

        /// <summary>
        /// The dashed pattern of the guide lines, found by its name or created, its dashes and gaps
        /// scaled to one hundredth of the trajectory length (at least the short-curve tolerance).
        /// </summary>
        public static LinePatternElement GetGuideLineStylesPattern(Document doc, double trajectoryLength)
        {
            double dash = Math.Max(trajectoryLength / 100, doc.Application.ShortCurveTolerance);
            LinePattern linePattern = new LinePattern(GuideLinesPatternName);
            linePattern.SetSegments(new List<LinePatternSegment>
            {
                new LinePatternSegment(LinePatternSegmentType.Dash, dash),
                new LinePatternSegment(LinePatternSegmentType.Space, dash)
            });

            LinePatternElement element = LinePatternElement.GetLinePatternElementByName(doc, GuideLinesPatternName);
            if (element == null)
                return LinePatternElement.Create(doc, linePattern);
            element.SetLinePattern(linePattern);
            return element;
        }
    }
}
