/*
 * Gathers the user's legend choices: the target legend view, the thumbnail size and gap, the tag
 * settings and a connected element id, all fixed at construction. It also holds a list of
 * thumbnail materials that grows through AddThumbnail.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Options
{
    //Class to gather all options created by user.
    public class LegendCreationOptions
    {
        private readonly View _legendView;
        private readonly ThumbnailOptions _thumbnailOptions;
        private readonly TagCreationOptions _tagCreationOptions;
        private readonly ElementId _connectedElemId;
        private readonly List<ElementId> _customThumbnailMaterials = new();

        public LegendCreationOptions(
            View legendView, 
            ThumbnailOptions thumbnail,
            TagCreationOptions tagCreationOptions,
            ElementId connectedElemId)
        {
            _legendView = legendView;
            _thumbnailOptions = thumbnail;
            _tagCreationOptions = tagCreationOptions;
            _connectedElemId = connectedElemId;
        }

        public View LegendView => _legendView;

        public ThumbnailOptions Thumbnail => _thumbnailOptions;

        public TagCreationOptions TagCreationOptions => _tagCreationOptions;

        public ElementId ConnectedElemId => _connectedElemId;

        /// <summary>
        /// Order matters: the symbol factory writes the material at index i to the symbol's
        /// Thumbnail{i+1} parameter, and the list count sets how many thumbnails the family gets.
        /// </summary>
        public IReadOnlyList<ElementId> ThumbnailMaterials => _customThumbnailMaterials;

        public void AddThumbnail(ElementId materialId)
        {
            _customThumbnailMaterials.Add(materialId);
        }
    }
}
