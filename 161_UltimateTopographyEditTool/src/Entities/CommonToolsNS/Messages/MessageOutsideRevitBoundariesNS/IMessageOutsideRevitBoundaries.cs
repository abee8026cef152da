/*
 * Declares a single parameterless Post that returns nothing.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.MessageOutsideRevitBoundariesNS
{
    internal interface IMessageOutsideRevitBoundaries
    {
        void Post();
    }
}
