/*
 * Set takes an element and all three XYZ lists, global, local and local form points, at once,
 * while each list has its own getter; Guid and IsMarked complete it.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS
{
    internal interface IExternalPointsStorage
    {
        void Set(Element elem, IList<XYZ> globalPoints, IList<XYZ> localPoints, IList<XYZ> localFormPoints);
        IList<XYZ> GetGlobalPoints(Element element);
        IList<XYZ> GetLocalPoints(Element element);
        IList<XYZ> GetLocalFormPoints(Element element);
        Guid Guid { get;}
        Boolean IsMarked(Element element);
    }
}
