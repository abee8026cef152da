/*
 * Declares a parameterless Post that returns a SketchRetrievingMethod value.
 */
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.RebuildSketchMessageNS
{
    internal interface IRebuildSketchMessage
    {
        SketchRetrievingMethod Post();
    }
}
