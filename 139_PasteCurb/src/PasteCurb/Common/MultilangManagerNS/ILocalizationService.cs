using System.Windows.Media;

namespace PasteCurb.Common.MultilangManagerNS
{
    /// <summary>
    /// The tool's texts by key, and the window icon.
    /// </summary>
    public interface ILocalizationService
    {
        void Init();

        string Translate2(MultiLangKey multiLanKey);

        ImageSource GetIcon();
    }
}
