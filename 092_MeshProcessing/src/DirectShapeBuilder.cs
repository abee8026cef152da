/*
 * Creates a generic-model DirectShape in a document and later gives it geometry; CreateShape must
 * run before SetGeometry, which uses the stored shape.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace MeshProcessing; // 052_WizardPickObjects holds another global DirectShapeBuilder

internal sealed class DirectShapeBuilder : HostContext
{
    private DirectShape _directShape;
    public void CreateShape(Document document)
    {
        _directShape = DirectShape.CreateElement(document, new ElementId(BuiltInCategory.OST_GenericModel));
    }

    public void SetGeometry(IList<GeometryObject> geometryObjects)
    {
        _directShape.SetShape(geometryObjects);
    }
}
