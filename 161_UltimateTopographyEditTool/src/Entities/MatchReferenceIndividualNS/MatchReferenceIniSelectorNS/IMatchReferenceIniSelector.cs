/*
 * Declares one call that returns a list of ElementIds obtained from a UIDocument.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceIniSelectorNS
{
    interface IMatchReferenceIniSelector
    {
        IList<ElementId> Get(UIDocument uiDocument);
    }
}
