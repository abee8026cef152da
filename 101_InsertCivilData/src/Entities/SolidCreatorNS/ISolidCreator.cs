/*
 * Contract that turns one RoadwayPart into a list of Revit GeometryObject values, each paired with
 * a CrossSectionElement in a tuple.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.CivilElements.RoadwayNS;
using InsertCivilData.Entities.MainViewItemNS;
using System.Collections.Generic;

namespace InsertCivilData.Entities.SolidCreatorNS
{
    internal interface ISolidCreator
    {
        IList<(GeometryObject, CrossSectionElement)> Create(RoadwayPart roadwayPart);
    }
}
