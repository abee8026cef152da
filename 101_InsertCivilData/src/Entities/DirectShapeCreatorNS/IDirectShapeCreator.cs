/*
 * Creates direct shapes from geometry objects and returns the new element's id; Init receives the
 * document to work in, the overloads take a list, a list with a category, or a single object, and
 * CreateWithTransaction is the variant named for opening its own transaction.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.DirectShapeCreatorNS
{
    internal interface IDirectShapeCreator
    {
        ElementId Create(IList<GeometryObject> geomObjects);
        ElementId Create(IList<GeometryObject> geomObjects, ElementId categoryId);
        ElementId Create(GeometryObject geomObject);
        ElementId CreateWithTransaction(IList<GeometryObject> geomObjects);

        void Init(Document doc);
    }
}
