using Autodesk.Revit.DB;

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
    }
}
