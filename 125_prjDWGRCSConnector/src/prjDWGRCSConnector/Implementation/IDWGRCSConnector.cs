namespace prjDWGRCSConnector.Implementation
{
  using Autodesk.Revit.DB;
  /// <summary>
  /// The calls that differ between host versions; DWGRCSConnector picks one implementation by version.
  /// </summary>
  internal interface IDWGRCSConnector
  {
    string GeometryInstanceSymbolName(GeometryInstance geometryInstance);

    string GeometryInstanceSymbolUniqueId(GeometryInstance geometryInstance);

    ExternalDefinitionCreationOptions GetParameterDefiniotion(string name);
  }
}
