/*
 * ShowMessage takes a TopoHighlightedElementType and returns a bool.
 */
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishWithoutInsertMessageNS
{
    internal interface IFinishWithoutInsertMessage
    {
        bool ShowMessage(TopoHighlightedElementType type);
    }
}
