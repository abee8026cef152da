/*
 * Adapter that DWGRCSConnector picks for any Revit version below 2023. It draws on two sources:
 * the symbol name and unique id come from Before24, the same calls the 2023 adapter makes, while
 * the parameter definition comes from Before23.
 */
namespace prjDWGRCSConnector.Implementation
{
  using Autodesk.Revit;
  using Autodesk.Revit.Attributes;
  using Autodesk.Revit.DB;
  using prjDWGRCSConnectorBefore24;
  using prjDWGRCSConnectorBefore23;
  internal class ImplementationBefore23 : IDWGRCSConnector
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
      return Before23.GetParameterDefiniotion(name);
    }
  }


}
