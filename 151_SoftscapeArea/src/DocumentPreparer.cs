namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;

/// <summary>
/// Makes the sketch's temporary shapes (DirectShapeBuilder) in the document SketchPointExtraction
/// hands it before picking.
/// </summary>
internal interface DocumentPreparer
{
    void SetDocument(Document value);
}
