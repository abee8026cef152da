using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using System.Collections.Generic;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS
{
    class TemporaryPointsCell
    {
        /// <summary>
        /// A set, so adding the same highlighted element to one cell twice stores it once.
        /// </summary>
        public HashSet<IHighlightElement> HighlightElements { get; }

        public int I { get; }
        public int J { get; }

        public TemporaryPointsCell(int i, int j)
        {
            HighlightElements = new();
            I = i;
            J = j;
        }
    }
}
