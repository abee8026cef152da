/*
 * Immutable bundle of the inputs that CreateVisualization reads: the document that receives the
 * DirectShape, the bounding box that sets the extrusion's vertical span, and the material for the
 * solid.
 */
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.Holes.Visualization
{
    public class HoleProfileVisualizationCreationOptions
    {
        private readonly Document sourceDocument;
        private readonly BoundingBoxXYZ boundingBox;
        private readonly ElementId materialId;

        public HoleProfileVisualizationCreationOptions(Document sourceDocument, BoundingBoxXYZ boundingBox, ElementId materialId)
        {
            this.sourceDocument = sourceDocument;
            this.boundingBox = boundingBox;
            this.materialId = materialId;
        }

        public Document SourceDocument => sourceDocument;

        public BoundingBoxXYZ BoundingBox => boundingBox;

        public ElementId MaterialId => materialId;
    }
}
