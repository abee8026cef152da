using Autodesk.Revit.DB;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.Core;

namespace AlignmentCreator.Extensions
{
    /// <summary>
    /// Tells the alignments among the model's direct shapes.
    /// </summary>
    public static class AlignmentExtensions
    {
        /// <summary>
        /// An alignment is a valid direct shape of the category that AlignmentFactory.Get accepts
        /// (built-in id -2001012).
        /// </summary>
        public static bool IsAlignment(this DirectShape directShape)
        {
            return directShape?.IsValidObject == true
                && directShape.Category?.BuiltInCategory.Equals((BuiltInCategory)(-2001012)) == true;
        }

        /// <summary>
        /// What kind of alignment element the edit mode holds: a vertex point, a control point or a segment.
        /// </summary>
        public static bool IsVertex(this IAlignmentElement element) => element.GetType() == AlignmentElementType.Vertex;

        public static bool IsControlPoint(this IAlignmentElement element) => element.GetType() == AlignmentElementType.ControlPoint;

        public static bool IsSegment(this IAlignmentElement element) => element.GetType() == AlignmentElementType.Segment;
    }
}
