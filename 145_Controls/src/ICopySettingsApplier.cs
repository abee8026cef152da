using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.DataCopierNS;

internal interface ICopySettingsApplier
{
    void CopyElementData(Element p0, CopySettings p1);
    /// <summary>
    /// Optional nullable integer comes last.
    /// </summary>
    void CopyElementData(Element p0, Element p1, CopySettings p2, int? p3);
}
