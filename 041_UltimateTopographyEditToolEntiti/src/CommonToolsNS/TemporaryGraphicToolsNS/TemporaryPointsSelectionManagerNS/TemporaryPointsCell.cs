using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS;

/// <summary>
/// One grid cell at column I, row J. The set keeps each highlight element once, even if it is added
/// more than once.
/// </summary>
internal class TemporaryPointsCell
{
    public HashSet<IHighlightElement> HighlightElements { get; }
    public int I { get; }
    public int J { get; }

    public TemporaryPointsCell(int i, int j)
    {
        HighlightElements = new HashSet<IHighlightElement>();
        I = i;
        J = j;
    }
}
