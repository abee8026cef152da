/*
 * Chooses how a tag is positioned from its creation options. Tags without a leader are always
 * centred on the face. Tags with a leader get the calculator for the requested side, with
 * DistanceToThumbnail as the paper-space gap.
 */
using System;
using RevitLegendGenerator.Entities.Options;

namespace RevitLegendGenerator.Entities.Tags.Positions;

public class RevitTagPositionCalculatorFactory : ITagPositionCalculatorFactory {
    public RevitTagPositionCalculatorFactory() { }

    public ITagPositionCalculator Create(TagPosition tagPosition, TagCreationOptions tagCreationOptions) {
        // This check comes first, so TagPosition is ignored whenever HasLeader is false.
        if (tagCreationOptions.HasLeader == false) {
            return new CenterTagPositionCalculator();
        }
        
        switch (tagCreationOptions.TagPosition) {
            case TagPosition.Left:   return new LeftTagPositionCalculator(tagCreationOptions.DistanceToThumbnail);
            case TagPosition.Right:  return new RightTagPositionCalculator(tagCreationOptions.DistanceToThumbnail);
            case TagPosition.Top:    return new TopTagPositionCalculator(tagCreationOptions.DistanceToThumbnail);
            case TagPosition.Bottom: return new BottomTagPositionCalculator(tagCreationOptions.DistanceToThumbnail);
            // Reached only for a TagPosition value outside the four named cases, such as an
            // unnamed cast integer.
            default:                 throw new ArgumentOutOfRangeException(nameof(tagCreationOptions.TagPosition), tagCreationOptions.TagPosition, null);
        }
    }
}
