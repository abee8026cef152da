/*
 * Two-value mode flag with the values inside and notInside.
 */
namespace WalEditorAdvanced.Enums

{

    enum TransactionRegim

    {

        inside, notInside



    }

}
