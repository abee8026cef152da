/*
 * Copies excavation cuts from one toposolid onto another. It reads the source's
 * intersecting-element data and keeps the ids whose intersection type is ExcavatedBy. Each id is
 * then applied to the destination when Revit reports the destination can be excavated by it.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.ExcavationCopierNS;
internal class ExcavationCopier : IExcavationCopier
{
    public void Copy(Element sourceElement, Element destinationElement)
    {
        // When either element is not a toposolid, nothing is read or changed.
        if (sourceElement is not Toposolid sourceToposolid ||
            destinationElement is not Toposolid destinationToposolid)
            return;

        var excavations = GetExcavationElements(sourceToposolid);

        InsertExcavation(destinationToposolid, excavations);
    }

    private void InsertExcavation(Toposolid toposolid, IList<ElementId> excavationElements)
    {
        foreach (var excavationElement in excavationElements)
        {
            if (toposolid.CanBeExcavatedBy(excavationElement))
            {
                // A failing ExcavateBy call is ignored and the loop moves on, so one rejected
                // element does not stop the remaining ones.
                try
                {
                    toposolid.ExcavateBy(excavationElement);
                }
                catch { }
            }
        }
    }

    private IList<ElementId> GetExcavationElements(Toposolid toposolid)
    {
        var intersectingElements = toposolid.GetIntersectingElementData();

        return intersectingElements
            .Where(x => x.IntersectionType.Equals(IntersectionType.ExcavatedBy))
            .Select(s => s.IntersectingElementId)
            .ToList();
    }
}
