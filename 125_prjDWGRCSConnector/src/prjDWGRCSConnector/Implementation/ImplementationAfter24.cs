/*
 * Adapter that DWGRCSConnector picks for Revit version 2024 and later. Each IDWGRCSConnector
 * member passes its argument straight to the same-named static method of After24 and returns that
 * result unchanged.
 */
namespace prjDWGRCSConnector.Implementation
{
  using Autodesk.Revit;
  using Autodesk.Revit.Attributes;
  using Autodesk.Revit.DB;
  using prjDWGRCSConnectorBefore24;
  using prjDWGRCSConnectorBefore23;
  using prjDWGRCSConnectorAfter24;
  internal class ImplementationAfter24 : IDWGRCSConnector
  {


    public string GeometryInstanceSymbolName(GeometryInstance geometryInstance)
    {
      return After24.GeometryInstanceSymbolName(geometryInstance);
    }

    public string GeometryInstanceSymbolUniqueId(GeometryInstance geometryInstance)
    {
      return After24.GeometryInstanceSymbolUniqueId(geometryInstance);
    }

    /// <summary>
    /// The name is passed on as given, with no check or default here.
    /// </summary>
    public ExternalDefinitionCreationOptions GetParameterDefiniotion(string name)
    {
      return After24.GetParameterDefiniotion(name);
    }
  }



}
