using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Marks the drawer's shapes with its schema and finds them again (SchemaEntityFilter).
/// </summary>
internal interface ElementFilterFactory
{
    Guid GetGuid();

    void AttachEntity(Element element);

    bool Filter(Autodesk.Revit.DB.Element element);

    Guid SchemaGuid();

    ElementFilter CreateFilter();
}
