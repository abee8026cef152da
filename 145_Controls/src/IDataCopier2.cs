using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.DataCopierNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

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
