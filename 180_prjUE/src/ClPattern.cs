/*
 * Gathers the four fill parameters of a filled region type: its foreground and background colors
 * and its foreground and background pattern ids. The constructor looks each one up once, so
 * callers can read or set them through one object.
 */
using Autodesk.Revit.DB;

namespace prjUE
{
    public class ClPattern
    {
        public Parameter pBackgroundPatternColor;
        public Parameter pForegroundPatternColor;
        public Parameter pForegroundFillPattern;
        public Parameter pBackgroundFillPattern;

        public ClPattern(FilledRegionType regType2)
        {
            pBackgroundPatternColor = regType2.get_Parameter(BuiltInParameter.FILLED_REGION_BACKGROUND_COLOR);
            pForegroundPatternColor = regType2.get_Parameter(BuiltInParameter.FILLED_REGION_FOREGROUND_COLOR);
            pForegroundFillPattern = regType2.get_Parameter(BuiltInParameter.FILLED_REGION_FOREGROUND_PATTERN_ID);
            pBackgroundFillPattern = regType2.get_Parameter(BuiltInParameter.FILLED_REGION_BACKGROUND_PATTERN_ID);
        }
    }
}
