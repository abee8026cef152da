namespace WalEditorAdvanced.Enums

{

    /// <summary>
    /// Kinds of stored value: a string, an element id, or an id array.
    /// </summary>
    enum iStorageType

    {

        iString, iElementId, iArrayElementId



    }



}
