/*
 * Builds the tag position calculator for given creation options.
 */
using RevitLegendGenerator.Entities.Options;

namespace RevitLegendGenerator.Entities.Tags.Positions;

public interface ITagPositionCalculatorFactory {
    ITagPositionCalculator Create(TagPosition tagPosition, TagCreationOptions tagCreationOptions);
}
