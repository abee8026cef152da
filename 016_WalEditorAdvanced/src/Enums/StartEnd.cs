namespace WalEditorAdvanced.Enums

{

    /// <summary>
    /// Two-value selector that names a start or an end.
    /// </summary>
    enum StartEnd

    {

        Start, End



    }

}
