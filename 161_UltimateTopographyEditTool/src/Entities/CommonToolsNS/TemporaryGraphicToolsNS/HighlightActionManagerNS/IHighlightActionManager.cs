/*
 * A single query that returns a HighlightAction enum value.
 */
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.HighlightActionManagerNS
{
    internal interface IHighlightActionManager
    {
        HighlightAction GetHighlightAction();
    }
}
