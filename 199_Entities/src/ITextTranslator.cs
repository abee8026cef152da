using PlantingAreaSchedule.Entities.MultilangManagerNS;

internal interface ITextTranslator
{
    /// <summary>
    /// Returns localized text for a key.
    /// </summary>
    string Translate(MultiLangKey key);
}
