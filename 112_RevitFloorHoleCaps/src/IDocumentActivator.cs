using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps
{
    /// <summary>
    /// Makes direct shapes in the document it is set to.
    /// </summary>
    internal interface IDocumentActivator
    {
        ElementId CreateShape(IList<GeometryObject> requredObject);

        void SetDocument(Document document);
    }
}
