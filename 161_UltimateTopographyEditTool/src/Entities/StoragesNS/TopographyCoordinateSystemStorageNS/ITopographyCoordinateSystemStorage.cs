/*
 * Save accepts any Element, but Get takes only a TopographySurface and returns its
 * TopographyCoordinateSystem; Guid exposes an identifier.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS
{
    internal interface ITopographyCoordinateSystemStorage
    {
        void Save(Element elem, TopographyCoordinateSystem system);
        TopographyCoordinateSystem Get(TopographySurface topo);
        Guid Guid { get;}
    }
}
