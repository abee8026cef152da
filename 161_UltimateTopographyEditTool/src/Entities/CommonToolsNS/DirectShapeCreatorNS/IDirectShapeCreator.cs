/*
 * Builds elements from GeometryObject inputs, with a Document supplied through Init and read back
 * by GetDoc. The Create overloads and CreateTopoPoint return ElementIds. Two of the overloads take
 * an onTop flag that defaults to false. ValidateObjects returns a geometry list, and two setters
 * adjust an existing DirectShape.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS
{
    internal interface IDirectShapeCreator
    {
        void Init ( Document doc );

        ElementId Create ( IList<GeometryObject> geomObjects );

        ElementId Create ( IList<GeometryObject> geomObjects, ElementId catId , bool onTop = false );
        ElementId Create ( GeometryObject geomObject , bool onTop = false );
        ElementId CreateTopoPoint ( GeometryObject geomObject );
        void SetTopoPointCategoryId ( ElementId elementId );
        Document GetDoc ();
        IList<GeometryObject> ValidateObjects(IList<GeometryObject> geomObjects);
        void SetShapeForAbsoluteVisibility(DirectShape directShape, IList<GeometryObject> finObjects);
        void SetPresentationType ( DirectShape directShape , bool onTopOfModelElements );
    }
}
