/*
 * Chooses which extrapolation warning to show for a start mode. Initial and restart runs both show
 * the TopoTools message. Individual reference-surface matching posts a Revit failure and reports
 * what the user chose. Any other mode throws. Initialise registers only the failure definition
 * that the matching path posts.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.ExtrapolatePointsMessageNS;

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
