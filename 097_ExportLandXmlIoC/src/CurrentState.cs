namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using ExportLandXmlIoC.Entities.CurrentStateNS;
using LicenseManager;


internal sealed class CurrentState : ICurrentState
{
  public ExportLandXmlIoC.Common.Action CurrentAction { get; set; }
  public bool IsMainWindowActive { get; set; }

  /// <summary>
  /// Shapes this add-in creates are placed in the generic model category.
  /// </summary>
  public BuiltInCategory DirectShapeCategory => BuiltInCategory.OST_GenericModel;
}
