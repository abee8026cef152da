using System.Windows.Media;
using AlignToSurface.Entities.MultilangManagerNS;

namespace AlignToSurface; // the alignment tool's own texts: the topography tool holds an interface of the same name

/// <summary>
/// The texts of the alignment tool's user interface in the user's language, and its window icon.
/// </summary>
internal interface IMultiLangManager
{
    /// <summary>
    /// The icon of the tool's windows, or null when it can't be read.
    /// </summary>
    ImageSource GetIcon();

    /// <summary>
    /// Reads the language file of the add-in's folder.
    /// </summary>
    void InitTranslator();

    /// <summary>
    /// The text of the key in the user's language.
    /// </summary>
    string Translate2(MultiLangKey key);
}
