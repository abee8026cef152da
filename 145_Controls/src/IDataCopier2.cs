using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.DataCopierNS;

/// <summary>
/// CopyData and CopyDataWithSettings both take CopySettings. CopyParameters picks parameters by
/// GUID, which covers shared parameters.
/// </summary>
internal interface IDataCopier2
{
    void CopyData(Element source, Element target, CopySettings settings);

    void CopyDataWithSettings(Element source, Element target, CopySettings settings);

    void CopyParameters(Element element, IList<Guid> parameterGuids);
}
