/*
 * Declares a no-argument Initialise and PostAndCreateFakeElem, which acts on a given Document and
 * returns nothing.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.MessageAttemptToModifyToposolidSketchNS
{
    internal interface IMessageAttemptToModifyToposolidSketch
    {
        void Initialise();

        void PostAndCreateFakeElem(Document doc);
    }
}
