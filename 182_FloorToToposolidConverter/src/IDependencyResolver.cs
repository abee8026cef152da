using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// Finds a floor's openings and the elements tied to it, and carries its cuts and joins over to
/// the element that replaces it.
/// </summary>
internal interface IDependencyResolver
{
    void JoinAndCut(Element source, Element target);

    IList<Opening> GetOpenings(Element element);

    IList<ElementId> GetRelatedIds(Element floor);

    IList<Opening> GetFloorOpenings(Floor floor);

    bool HasOpenings(Element tempSolid);

    bool HasFloorOpenings(Floor floor);
}
