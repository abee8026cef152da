/*
 * Contract that creates an element in a Document from a RoadwayPart and a material id, and returns
 * the new ElementId.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.CivilElements.RoadwayNS;

namespace InsertCivilData.Entities.TopoFromSetOfCurveLoopCreatorNS
{
    internal interface ITopoFromSetOfCurveLoopCreator
    {
        ElementId Create(Document doc, RoadwayPart roadwayPart, ElementId materialId);
    }
}
