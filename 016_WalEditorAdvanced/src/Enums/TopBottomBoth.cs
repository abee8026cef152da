/*
 * Top and bottom selector with a third value, Both.
 */
namespace WalEditorAdvanced.Enums

{

    enum TopBottomBoth

    {

        Top, Bottom, Both

    }

}
