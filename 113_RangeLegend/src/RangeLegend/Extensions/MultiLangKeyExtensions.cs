using RangeLegend.Common.MultilangManagerNS;

namespace RangeLegend.Extensions {
    /// <summary>
    /// The interface text of a key, read through LocalizationManager.
    /// </summary>
    public static class MultiLangKeyExtensions {
        public static string GetTextByKey(this MultiLangKey key) {
            return LocalizationManager.Translate2(key);
        }
    }
}
