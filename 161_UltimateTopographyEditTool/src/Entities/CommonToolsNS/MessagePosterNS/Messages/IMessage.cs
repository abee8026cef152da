/*
 * Minimal message contract: Initialise takes nothing, and Post receives the Document at call time.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS.Messages
{
    internal interface IMessage
    {
        void Initialise();
        void Post(Document doc);
    }
}
