/*
 * Declares creation of shapes from one or several Revit geometry objects, with one overload that
 * also takes a category id; each returns an ElementId. Init takes the Document, and a separate
 * method creates shapes with a transaction.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace InsertCivilData.Entities.DirectShapeCreatorNS
{
    internal interface IDirectShapeCreator
    {
        ElementId Create(IList<GeometryObject> geomObjects);
        ElementId Create (IList<GeometryObject> geomObjects, ElementId categoryId);
        ElementId Create(GeometryObject geomObject);
        void Init(Document doc);
        ElementId CreateWithTransaction(IList<GeometryObject> geomObjects);
    }
}
