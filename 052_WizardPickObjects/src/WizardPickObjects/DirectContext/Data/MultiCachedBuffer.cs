/*
 * Builds one drawable mesh for each visualisation data that has vertices, all sharing the same
 * colour and transparency settings. It also computes, in the constructor, one bounding outline
 * that covers every data outline. FlushBuffers draws the meshes, and GetOutline returns the cached
 * outline, which is null when no data reports one.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace WizardPickObjects.DirectContext.Data
{
    /// <summary> Набор буферов для отрисовки графических примитивов. </summary>
    public partial class MultiCachedBuffer
    {
        /// <summary>
        /// Holds only meshes for data with vertices, so it may be empty, and FlushBuffers then
        /// draws nothing.
        /// </summary>
        private readonly List<DirectDrawMesh> buffers;
        /// <summary>
        /// Union box of all data outlines, computed once; null when no data returns an outline.
        /// </summary>
        private readonly Outline outline;
        public MultiCachedBuffer(IList<VisualisationData> visualisationDatas, bool isTransparent, Color color, double? transparency = null)
        {
            this.outline = CalculateOutline(visualisationDatas);
            this.buffers = visualisationDatas.Select(visualisationData => CreateCachedBuffer(visualisationData, isTransparent, color, transparency))
                                             .Where(b => b != null).ToList();
        }

        private Outline CalculateOutline(IList<VisualisationData> visualisationDatas)
        {
            var outlines = visualisationDatas.Select(visualisationData => visualisationData.GetOutline()).Where(o => o != null).ToList();
            if (!CollectionHelper.HasItems(outlines))
                return null;
            if (outlines.Count == 1)
                return outlines[0];
            // Each pairwise step takes per-axis min and max over both boxes' corners, e.g.
            // (0,0,0)-(1,1,1) with (2,-1,0)-(3,0,5) gives (0,-1,0)-(3,1,5).
            return outlines.Aggregate((o1, o2) =>
            {
                var points = new List<XYZ>() { o1.MinimumPoint, o1.MaximumPoint, o2.MinimumPoint, o2.MaximumPoint };
                var minX = points.Min(p => p.X);
                var maxX = points.Max(p => p.X);
                var minY = points.Min(p => p.Y);
                var maxY = points.Max(p => p.Y);
                var minZ = points.Min(p => p.Z);
                var maxZ = points.Max(p => p.Z);
                var outline = new Outline(new XYZ(minX, minY, minZ), new XYZ(maxX, maxY, maxZ));
                return outline;
            });
        }

        /// <summary> Отрисовывает все буферы. </summary>
        private DirectDrawMesh CreateCachedBuffer(VisualisationData visualisationData, bool isTransparent, Color color, double? transparency)
        {
            // Returns null for null data or missing or empty vertices; the constructor filters
            // these out.
            return CollectionHelper.HasItems(visualisationData?.Vertices) ? new DirectDrawMesh(visualisationData, isTransparent, color, transparency) : null;
        }

        public void FlushBuffers()
        {
            // Meshes are drawn in the order of the input data.
            foreach (var buffer in this.buffers)
                buffer.Draw();
        }

        public Outline GetOutline()
        {
            return this.outline;
        }
    }
}
