/*
 * Two-state switch whose Yes and No are aliases of On and Off.
 */
namespace WalEditorAdvanced.Enums

{

    enum IsDeleteExistFF

    {

        On, Off, Yes = On, No = Off

    }

}
