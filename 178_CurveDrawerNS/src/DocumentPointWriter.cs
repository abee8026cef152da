using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Writes the copied curves into the document at a point or between two points, and deletes the
/// shapes it created (SketchCurveCreator).
/// </summary>
internal interface DocumentPointWriter
{
    void AddCurvesAt(Autodesk.Revit.UI.UIDocument uiDocument, XYZ point);

    void AddCurvesBetween(Autodesk.Revit.UI.UIDocument uiDocument, XYZ startPoint, XYZ endPoint);

    void DeleteCreatedShapes(Document document);
}
