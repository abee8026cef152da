/*
 * Contract that maps a MultiLangKey to a string and supplies one WPF ImageSource icon.
 */
using System.Windows.Media;

namespace InsertCivilData.Entities.MultilangManagerNS
{
    internal interface IMultiLangManager
    {
        void Init();
        string GetValue(MultiLangKey multiLangKey);
        ImageSource GetIconImageSource();
    }
}
