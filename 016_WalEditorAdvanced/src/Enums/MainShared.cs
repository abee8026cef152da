/*
 * Two-way choice between the OnlyMain and MainAndShared scopes.
 */
namespace WalEditorAdvanced.Enums

{

    public enum MainShared

    {

        OnlyMain,

        MainAndShared

    }

}
