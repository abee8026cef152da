using System.Windows.Media;
using RevitFloorHoleCaps.Entities.MultilangManagerNS;

namespace RevitFloorHoleCaps
{
    /// <summary>
    /// The texts of the user interface in the user's language, and the window icon.
    /// </summary>
    internal interface ITextTranslator
    {
        ImageSource GetIconSource();

        /// <summary>
        /// Reads the language file beside the add-in.
        /// </summary>
        void Initialize();

        string Translate2(MultiLangKey multiLangKey);
    }
}
