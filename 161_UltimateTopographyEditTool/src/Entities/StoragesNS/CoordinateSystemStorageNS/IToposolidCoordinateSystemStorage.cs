/*
 * Stores a SketchCoordinationSystem: saving takes a Document, reading takes one Toposolid,
 * deleting takes a list of elements, and Guid exposes an identifier.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS
{
    internal interface IToposolidCoordinateSystemStorage
    {
        void SaveToElements(Document doc, SketchCoordinationSystem sketchCoordinationSystem);
        SketchCoordinationSystem Get(Toposolid toposolid);
        void Delete(IList<Element> elements);

        Guid Guid { get;}
    }
}
