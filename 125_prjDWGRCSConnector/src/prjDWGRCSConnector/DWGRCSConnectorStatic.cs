namespace prjDWGRCSConnector
//NB: want to use these functions in both Before2023 and After2023, and hopefully in older and newer versions, so sniff the version number to call different implementations, but only for the ones that matter (i.e. actually call methods due to version differences)
{
  using prjDWGRCSConnector.Implementation;
  using Autodesk.Revit;
  using Autodesk.Revit.Attributes;
  using Autodesk.Revit.DB;
  public class DWGRCSConnectorStatic
  {
    /// <summary>
    /// Each call builds a new connector and so reads the version again; keep a DWGRCSConnector
    /// instance when making many calls.
    /// </summary>
    public static string GeometryInstanceSymbolName(Document doc, GeometryInstance geometryInstance)
    {
      DWGRCSConnector conn = new DWGRCSConnector(doc);
      return conn.GeometryInstanceSymbolName(geometryInstance);

    }

    /// <summary>
    /// No parameter-definition helper exists here; use a DWGRCSConnector instance for that.
    /// </summary>
    public static string GeometryInstanceSymbolUniqueId(Document doc, GeometryInstance geometryInstance)
    {
      DWGRCSConnector conn = new DWGRCSConnector(doc);
      return conn.GeometryInstanceSymbolUniqueId(geometryInstance);

    }


  }
}
