/*
 * Maps a start mode to the dialog that reports points not covered by extrapolation, and returns
 * the result the user chose. The initial and restart modes use one dialog class. The individual
 * reference-surface mode posts a host failure instead. Initialise registers the failure definition
 * that this posted path relies on.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.ExtrapolatePointsMessageNS
{
    internal class ExtrapolatePointsMessage : IExtrapolatePointsMessage
    {
        public NotCoverResult Show(StartMode startMode, Document doc, IList<ElementId> idsToShow)
        {
            switch (startMode)
            {
                case StartMode.Ini:
                    return new TopoToolsExtrapolatePointsMessage().Show();
                case StartMode.Restart:
                    return new TopoToolsExtrapolatePointsMessage().Show();
                // Only this branch uses doc and idsToShow. The other two ignore them.
                case StartMode.MatchReferenceSurfaceIndividualy:
                    return new MatchReferenceSurfaceExtrapolationMessage().PostAndCreateFakeElem(doc, idsToShow);
                default:
                    throw new ArgumentOutOfRangeException(nameof(startMode), startMode, null);
            }
        }

        public void Initialise()
        {
            new MatchReferenceSurfaceExtrapolationMessage().Initialise();
        }
    }
}
