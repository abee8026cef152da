/*
 * Creates a named DirectShape in the document from stored data. SetData stores the name, category
 * and geometry; Execute creates the element, names it and passes it with the geometry to
 * TriangleMeshCache.SetShape. Call SetData first, or Execute uses an empty name, the enum's
 * default category and an empty list.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace AlignmentCreator.Geometry.Transient
{
    public class TransientElementMaker : ITransientElementMaker
    {
        private readonly Document _doc;
        private string _elementName = string.Empty;
        private BuiltInCategory _builtInCategory;
        private List<GeometryObject> _geometryObjects = new List<GeometryObject>();
        public DirectShape DirectShape;

        public TransientElementMaker(Document doc)
        {
            _doc = doc;
        }

        public void SetData(string elementName, BuiltInCategory builtInCategory, List<GeometryObject> geometryObjects)
        {
            _elementName = elementName;
            _builtInCategory = builtInCategory;
            _geometryObjects = geometryObjects;
        }

        /// <summary>
        /// Creating the element changes the document, so Revit requires this to run inside an open
        /// transaction. The new element is left in the public DirectShape field.
        /// </summary>
        public void Execute()
        {
            DirectShape = DirectShape.CreateElement(_doc, new ElementId(_builtInCategory));
            DirectShape.SetName(_elementName);
            TriangleMeshCache.SetShape(DirectShape, _geometryObjects);
        }
    }
}
