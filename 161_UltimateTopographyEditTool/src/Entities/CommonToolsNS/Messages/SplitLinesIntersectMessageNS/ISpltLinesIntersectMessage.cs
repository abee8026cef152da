/*
 * Declares a no-argument Init and a Post that takes a Document.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.SplitLinesIntersectMessageNS
{
    internal interface ISpltLinesIntersectMessage
    {
        void Init();
        void Post(Document doc);
    }
}
