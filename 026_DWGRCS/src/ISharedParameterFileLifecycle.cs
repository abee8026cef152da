/// <summary>
/// Implementations get the Revit application through Init, then swap its shared-parameter file with
/// CreateNew and RestoreOld.
/// </summary>
internal interface ISharedParameterFileLifecycle
{
  void Init(Autodesk.Revit.ApplicationServices.Application app);
  void CreateNew();
  void RestoreOld();
}
