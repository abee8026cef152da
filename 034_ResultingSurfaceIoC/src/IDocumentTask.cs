using Autodesk.Revit.DB;

internal interface IDocumentTask
{
  void Reset();
  bool Check(Document doc);
}
