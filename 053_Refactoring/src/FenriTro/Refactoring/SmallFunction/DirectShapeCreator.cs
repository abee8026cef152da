/*
 * Wraps one DirectShape element in the generic model category. A constructor creates it from one
 * or more geometry objects, and AppendShape adds more geometry to that same element. Each call
 * runs in its own transaction and filters out null geometry. AppendShape relies on the element
 * having been created, which happens only when the constructor received at least one non-null
 * geometry.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace FenriTro.Refactoring.SmallFunction
{
    public class DirectShapeCreator
    {
        /// <summary>
        /// Set only by a constructor that was given non-null geometry; otherwise it stays null.
        /// </summary>
        DirectShape directShape;
        Document _doc;

        public DirectShapeCreator(Document doc, string name, GeometryObject[] geometryObjects)
        {
            _doc = doc;
            // The non-empty check and SetShape both use the filtered array.
            var geometries = geometryObjects.Where(geometryObject => geometryObject != null).ToArray();
            // When every input is null, no transaction is started and no element is created.
            if (geometries.NotNullOrEmpty())
            {
                // Starts its own Transaction, so the document must not already have one open.
                using (Transaction transaction = new Transaction(doc))
                {
                    transaction.Start("Autodesk Revit RST DirectShape.");
                    directShape = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
                    directShape.Name = name;
                    directShape.SetShape(geometries);
                    transaction.Commit();
                }
            }
        }

        public DirectShapeCreator(Document doc, string name, GeometryObject geometryObject)
        {
            _doc = doc;
            if (geometryObject != null)
            {
                using (Transaction transaction = new Transaction(doc))
                {
                    transaction.Start("Autodesk Revit RST DirectShape.");
                    directShape = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
                    directShape.Name = name;
                    directShape.SetShape(new GeometryObject[] { geometryObject });
                    transaction.Commit();
                }
            }
        }

        public void AppendShape(List<GeometryObject> geometryObjects)
        {
            var geometries = geometryObjects.Where(geometryObject => geometryObject != null).ToArray();
            // Same pattern: nulls are filtered, and the filtered array is appended.
            if (geometries.NotNullOrEmpty())
            {
                using (Transaction transaction = new Transaction(_doc))
                {
                    transaction.Start("Autodesk Revit RST DirectShape.");
                    // Adds to the existing shape instead of replacing it.
                    directShape.AppendShape(geometries);
                    transaction.Commit();
                }
            }
        }

        public void AppendShape(GeometryObject geometryObject)
        {
            // A null object is ignored without opening a transaction.
            if (geometryObject != null)
            {
                using (Transaction transaction = new Transaction(_doc))
                {
                    transaction.Start("Autodesk Revit RST DirectShape.");
                    directShape.AppendShape(new GeometryObject[] { geometryObject });
                    transaction.Commit();
                }
            }
        }
    }
}
