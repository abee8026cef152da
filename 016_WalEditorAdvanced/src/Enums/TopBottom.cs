/*
 * Two-value selector for a top side or a bottom side.
 */
namespace WalEditorAdvanced.Enums

{
    public enum TopBottom

    {

        Top, Bottom

    }

}
