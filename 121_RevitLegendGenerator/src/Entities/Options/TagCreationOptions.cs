/*
 * An immutable bundle of tag settings: the tag type to place, its position relative to the
 * thumbnail, its distance from it and whether it draws a leader.
 */
using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Options
{
    public class TagCreationOptions
    {
        private readonly ElementId _tagSymbolId;
        private readonly TagPosition _tagPosition;
        private readonly double _distanceToThumbnail;
        private readonly bool _hasLeader;

        public TagCreationOptions(ElementId tagSymbolId,
                                  TagPosition tagPosition,
                                  double distanceToThumbnail,
                                  bool hasLeader)
        {
            _tagSymbolId = tagSymbolId;
            _tagPosition = tagPosition;
            _distanceToThumbnail = distanceToThumbnail;
            _hasLeader = hasLeader;
        }

        public ElementId TagSymbolId => _tagSymbolId;

        /// <summary>
        /// Also sets the symbol layout: the symbol factory writes FlipHorizontalVertical as 1 for a
        /// vertical layout and 0 otherwise.
        /// </summary>
        public TagPosition TagPosition => _tagPosition;

        public double DistanceToThumbnail => _distanceToThumbnail;

        public bool HasLeader => _hasLeader;
    }
}
