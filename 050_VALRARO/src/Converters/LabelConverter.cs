/*
 * Turns a binding's ConverterParameter string into display text and ignores the bound value. A
 * parameter containing SegmentMarker is split on '|', and each part goes through MapSegment and
 * then TrimSegment before being rejoined with SegmentJoiner. A parameter containing CaretMarker
 * keeps only the part before the first '^', which is formatted and upper-cased. Any other string
 * is formatted whole, and a missing or non-string parameter yields an empty string.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Converters
{
    internal sealed partial class LabelConverter : IValueConverter
    {
        #region Field

        private const string SegmentMarker = "SEGMENT_MARKER";
        private const string SegmentJoiner = "SEGMENT_JOINER";
        private const string CaretMarker = "CARET_MARKER";

        #endregion

        #region Constructor

        public LabelConverter()
        {
        }

        #endregion

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = parameter as string;
            object result;
            if (text != null)
            {
                // SegmentMarker is tested first, so a parameter containing both markers takes the
                // segment path.
                if (text.Contains(SegmentMarker))
                {
                    // StringSplitOptions.None keeps empty parts: "a||b" gives three segments, the
                    // middle one empty.
                    string[] segments = text.Split('|', StringSplitOptions.None).Select(MapSegment).ToArray();
                    string[] trimmedSegments = segments.Select(TrimSegment).ToArray();
                    result = string.Join(SegmentJoiner, trimmedSegments);
                }
                else if (text.Contains(CaretMarker))
                {
                    // Split always returns at least one element, so First() cannot fail; for "x^y"
                    // only "x" is formatted, and ToUpperInvariant ignores the culture argument.
                    result = LabelFormatter.Format(text.Split('^', StringSplitOptions.None).First()).ToUpperInvariant();
                }
                else
                {
                    result = LabelFormatter.Format(text);
                }
            }
            else
            {
                result = string.Empty;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object result = string.Empty;
            return result;
        }

        #endregion
    }
}
