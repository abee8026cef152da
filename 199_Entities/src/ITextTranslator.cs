using PlantingAreaSchedule.Entities.MultilangManagerNS;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface ITextTranslator
{
    /// <summary>
    /// Returns localized text for a key.
    /// </summary>
    string Translate2(MultiLangKey key);

    void Initialize();
}
