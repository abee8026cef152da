namespace ColorAnalyseCommonSchemas.Entities.DefaultMaterialManagerNS
{
    /// <summary>
    /// The default material tag family that the program carries, written out under a given name.
    /// </summary>
    public interface IDefaultMaterialManager
    {
        string GetDefaultTagFamily(string tagNumber);

        System.Guid GetParamGuid(Autodesk.Revit.ApplicationServices.Application app);

    }
}
