namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// One drawn region's points, picked with the document prepared and left unchanged afterwards
/// (SketchPointExtraction); CompleteExtraction stops a running pick.
/// </summary>
internal interface PointCollectorBase
{
    IList<XYZ> ExtractPoints(UIApplication uiApplication, List<ElementId> elementIds, bool pickMultiple, List<XYZ> points = null);

    void CompleteExtraction();
}
