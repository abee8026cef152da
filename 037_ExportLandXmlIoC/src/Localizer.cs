using ExportLandXmlIoC.Entities.MultilangManagerNS;
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

/// <summary>
/// The export's interface texts.
/// </summary>
internal interface Localizer
{
    void InitializeMultilingual();

    string Translate2(MultiLangKey whichString);
}
