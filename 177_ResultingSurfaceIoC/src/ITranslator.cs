using ResultingSurfaceIoC.Entities.MultilangManagerNS;

internal interface ITranslator
{
    /// <summary>
    /// Returns the text for a given key.
    /// </summary>
    string Translate(MultiLangKey key);
}
