/*
 * Per-element curve storage in which both Save and Get need a TopographyCoordinateSystem argument
 * next to the element; Guid and IsMarked complete the contract.
 */
using System;
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace UltimateTopographyEditTool.Entities.StoragesNS.CurvesStorageNS
{
    internal interface ICurvesStorage
    {
        void Save(Element elem, IList<Curve> curves, TopographyCoordinateSystem topographyCoordinateSystem);
        IList<Curve> Get(Element elem, TopographyCoordinateSystem topographyCoordinateSystem);
        Guid Guid { get;}
        Boolean IsMarked(Element element);
    }
}
