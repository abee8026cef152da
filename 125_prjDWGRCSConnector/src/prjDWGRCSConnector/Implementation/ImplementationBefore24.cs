/*
 * Adapter that DWGRCSConnector picks only when the Revit version is exactly 2023. Every member
 * forwards its argument to the same-named static method of Before24 and returns its result
 * unchanged.
 */
namespace prjDWGRCSConnector.Implementation
{
  using Autodesk.Revit;
  using Autodesk.Revit.Attributes;
  using Autodesk.Revit.DB;
  using prjDWGRCSConnectorBefore24;
  internal class ImplementationBefore24 : IDWGRCSConnector
  {


    public string GeometryInstanceSymbolName(GeometryInstance geometryInstance)
    {
      return Before24.GeometryInstanceSymbolName(geometryInstance);
    }

    public string GeometryInstanceSymbolUniqueId(GeometryInstance geometryInstance)
    {
      return Before24.GeometryInstanceSymbolUniqueId(geometryInstance);
    }

    public ExternalDefinitionCreationOptions GetParameterDefiniotion(string name)
    {
      return Before24.GetParameterDefiniotion(name);
    }
  }



}
