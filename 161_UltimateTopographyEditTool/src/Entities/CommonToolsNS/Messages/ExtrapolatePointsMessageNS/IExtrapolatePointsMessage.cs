/*
 * Show takes a StartMode, a Document and element ids to show and returns a NotCoverResult.
 * Initialise takes no arguments.
 */
using System.Collections.Generic;

using UltimateTopographyEditTool.Common.EnumsNS;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.ExtrapolatePointsMessageNS
{
    internal interface IExtrapolatePointsMessage
    {
        NotCoverResult Show(StartMode startMode, Document doc, IList<ElementId> idsToShow);

        void Initialise();
    }
}
