namespace RevitSectionPropertyLines.Entities.MultilangManagerNS
{
    public interface ILocalizationSource
    {
        void LoadTranslator();

        string Translate2(MultiLangKey key);
    }
}
