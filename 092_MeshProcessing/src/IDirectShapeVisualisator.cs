using Autodesk.Revit.DB;

/// <summary>
/// A temporary shape element that shows something in the model.
/// </summary>
internal interface IDirectShapeVisualisator
{
    void CreateShape(Document document);

    ElementId GetShapeId();
}
