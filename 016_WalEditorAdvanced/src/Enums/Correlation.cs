/*
 * Four categories for comparing an item against existing ones.
 */
namespace WalEditorAdvanced.Enums

{

    enum Correlation

    {

        New, Exist, InsideExisting, Mixed



    }

}
