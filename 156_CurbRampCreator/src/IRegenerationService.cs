using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Creates direct shapes in the document given to SetDocument.
/// </summary>
internal interface IRegenerationService
{
    void SetDocument(Document document);
    ElementId CreateShape(IList<GeometryObject> geometry);
    ElementId CreateShape(GeometryObject geometry);
}
