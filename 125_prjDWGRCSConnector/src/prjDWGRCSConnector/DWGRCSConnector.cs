namespace prjDWGRCSConnector
//NB: want to use these functions in both Before2023 and After2023, and hopefully in older and newer versions, so sniff the version number to call different implementations, but only for the ones that matter (i.e. actually call methods due to version differences)
{
  using prjDWGRCSConnector.Implementation;
  using System;
  using Autodesk.Revit;
  using Autodesk.Revit.Attributes;
  using Autodesk.Revit.DB;
  public class DWGRCSConnector
  {

    IDWGRCSConnector impl;
    /// <summary>
    /// Versions 2024 and up, exactly 2023, and everything below map to three implementations; a new
    /// version boundary needs a new branch here.
    /// </summary>
    public DWGRCSConnector(int revitVersion)
    {
      if (revitVersion >= 2024)
      {
        impl = new ImplementationAfter24();
      }
      else if (revitVersion == 2023)
      {
        impl = new ImplementationBefore24();
      }
      else
      {
        impl = new ImplementationBefore23();
      }
    }

    /// <summary>
    /// VersionNumber is a string such as "2023"; Convert.ToInt32 throws if it is not purely
    /// numeric.
    /// </summary>
    public DWGRCSConnector(Document doc) : this(Convert.ToInt32( doc.Application.VersionNumber))
    {
      
    }

    public string GeometryInstanceSymbolName(GeometryInstance geometryInstance)
    {
      return impl.GeometryInstanceSymbolName(geometryInstance);
    }

    public string GeometryInstanceSymbolUniqueId(GeometryInstance geometryInstance)
    {
      return impl.GeometryInstanceSymbolUniqueId(geometryInstance);
    }


    /// <summary>
    /// Only this call differs between 2023 and earlier versions; the symbol lookups do not.
    /// </summary>
    public ExternalDefinitionCreationOptions GetParameterDefiniotion(string name)
    {
      return impl.GetParameterDefiniotion(name);
    }



  }



}
