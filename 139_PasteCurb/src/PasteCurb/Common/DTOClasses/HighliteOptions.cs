/*
 * Holds the line category used for highlighting; it is fixed once constructed and is stored even
 * when null.
 */
using Autodesk.Revit.DB;

namespace PasteCurb.Common.DTOClasses
{
    public class HighliteOptions
    {
        private readonly Category _lineCategory;

        public HighliteOptions(Category lineCategory)
        {
            _lineCategory = lineCategory;
        }

        public Category LineCategory => _lineCategory;
    }
}
