/*
 * Chooses a tag placement strategy from the creation options. A tag without a leader is always
 * centred on the face, whatever position was asked for. Otherwise the side comes from the options,
 * and DistanceToThumbnail is passed on as the gap between face and tag.
 */
using System;
using RevitLegendGenerator.Entities.Options;

namespace RevitLegendGenerator.Entities.Tags.Positions
{
    public class RevitTagPositionCalculatorFactory : ITagPositionCalculatorFactory
    {
        public ITagPositionCalculator Create(TagPosition tagPosition, TagCreationOptions tagCreationOptions)
        {
            if (!tagCreationOptions.HasLeader) return new CenterTagPositionCalculator();
            // The side is read from the options object, not from the tagPosition argument.
            switch (tagCreationOptions.TagPosition)
            {
                case TagPosition.Left:
                    return new LeftTagPositionCalculator(tagCreationOptions.DistanceToThumbnail);
                case TagPosition.Right:
                    return new RightTagPositionCalculator(tagCreationOptions.DistanceToThumbnail);
                case TagPosition.Top:
                    return new TopTagPositionCalculator(tagCreationOptions.DistanceToThumbnail);

                case TagPosition.Bottom:
                    return new BottomTagPositionCalculator(tagCreationOptions.DistanceToThumbnail);
                default:
                    // Any position outside the four handled sides raises
                    // ArgumentOutOfRangeException.
                    throw new ArgumentOutOfRangeException(nameof(tagPosition), tagCreationOptions.TagPosition, null);
            }
        }
    }
}
