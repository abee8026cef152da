namespace SnapSketchPlan.Entities.MultilangManagerNS
{
    /// <summary>
    /// The snap tool's texts: loaded once at startup, then looked up by key.
    /// </summary>
    internal interface ILocalizationService
    {
        void Initialize();

        string Translate2(MultiLangKey key);
    }
}
