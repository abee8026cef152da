using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.DataCopierNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ICopySettingsApplier
{
    void CopyElementData(Element p0, CopySettings p1);
    /// <summary>
    /// Optional nullable integer comes last.
    /// </summary>
    void CopyElementData(Element p0, Element p1, CopySettings p2, int? p3);
}
