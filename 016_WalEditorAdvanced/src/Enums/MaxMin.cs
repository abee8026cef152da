/*
 * Selector for picking a maximum or a minimum value.
 */
namespace WalEditorAdvanced.Enums

{

    public enum MaxMin

    {

        Max, Min

    }

}
