// The hidden-string accessor of the wall editor: the translated strings are not shipped, so each key comes back as text.
namespace WalEditorAdvanced.Translate
{
    internal static class Keys
    {
        internal static string T(int key) => "#" + key;
    }
}
