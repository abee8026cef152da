/*
 * Contract for reading and writing one string-valued setting.
 */
namespace WalEditorAdvanced.ParameterWork

{

    interface IDontAskParameter

    {

        string Read();

        void Write(string value);



    }

}
