/*
 * Contract that builds a Roadway in a Revit Document and returns a RoadwayCreationResult.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.CivilElements.RoadwayNS;

namespace InsertCivilData.Entities.RoadwayCreatorNS
{
    internal interface IRoadwayCreator
    {
        RoadwayCreationResult Create(Document doc, Roadway roadway);
    }
}
