/*
 * Groups several visualisation data items into drawable buffers and keeps one bounding box
 * covering them all. The constructor merges the items' outlines, then builds one
 * VisualisationBuffer per item and keeps only the valid ones. FlushBuffers draws the kept buffers,
 * and GetOutline returns the merged box.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace MeshProcessing.Entities.DirectContextVisualisatorNS
{
    public class MultiCachedBuffer
    {
        public MultiCachedBuffer(IList<VisualisationData> visualisationDatas, bool isTransparent, Color color, double? transparency)
        {
            // The box is built from every item with an outline, even items whose buffer is later
            // dropped as invalid.
            _outline = MergeOutlines(visualisationDatas);
            _singleCachedBuffers = visualisationDatas.Select(vd => new VisualisationBuffer(vd, isTransparent,
                color, transparency)).Where(_ => _.IsValid).ToList();
        }

        /// <summary>
        /// Buffers drawn in the colours their vertices carry, with no fill colour of their own.
        /// </summary>
        public MultiCachedBuffer(IList<VisualisationData> visualisationDatas, bool isTransparent)
            : this(visualisationDatas, isTransparent, null, null)
        {
        }

        private Outline MergeOutlines(IList<VisualisationData> datas)
        {
            var outlines = datas.Select(_ => _.GetOutline()).Where(_=>_!=null).ToList();
            // With no outlines at all, the merged box is null, and GetOutline returns null.
            if (!outlines.HasAny())
                return null;
            if (outlines.Count == 1)
                return outlines[0];
            return outlines.Aggregate(MergeOutline);
        }

        /// <summary>
        /// Takes the per-axis extremes of both corners; for example, (0,0,0)-(1,1,1) with
        /// (2,-1,0)-(3,0,5) gives (0,-1,0)-(3,1,5).
        /// </summary>
        private Outline MergeOutline(Outline firstOutline, Outline secondOutline)
        {
            var points = new List<XYZ> { firstOutline.MinimumPoint, firstOutline.MaximumPoint, secondOutline.MinimumPoint, secondOutline.MaximumPoint };
            var minX = points.Min(_=>_.X);
            var maxX = points.Max(_ => _.X);
            var minY = points.Min(_ => _.Y);
            var maxY = points.Max(_ => _.Y);
            var minZ = points.Min(_ => _.Z);
            var maxZ = points.Max(_ => _.Z);
            return new Outline(new XYZ(minX, minY, minZ), new XYZ(maxX, maxY, maxZ));
        }

        private readonly List<VisualisationBuffer> _singleCachedBuffers;
        private readonly Outline _outline;

        /// <summary>
        /// Draws each kept buffer in list order.
        /// </summary>
        public void FlushBuffers()
        {
            foreach (var singleCachedBuffer in _singleCachedBuffers)
            {
                singleCachedBuffer.Draw();
            }
        }

        public Outline GetOutline()
        {
            return _outline;
        }
    }
}
