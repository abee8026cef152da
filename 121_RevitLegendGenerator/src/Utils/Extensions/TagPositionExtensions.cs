using RevitLegendGenerator.Entities.Options;

namespace RevitLegendGenerator.Utils.Extensions
{
    /// <summary>
    /// Tags above or below the thumbnails make a vertical layout; tags on the left or right a
    /// horizontal one, its inverse.
    /// </summary>
    public static class TagPositionExtensions
    {
        public static bool IsHorizontalLayout(this TagPosition tagPosition)
        {
            return !tagPosition.IsVerticalLayout();
        }

        public static bool IsVerticalLayout(this TagPosition tagPosition)
        {
            return tagPosition == TagPosition.Top || tagPosition == TagPosition.Bottom;
        }
    }
}
