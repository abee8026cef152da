namespace WalEditorAdvanced.Enums

{

    /// <summary>
    /// Five change categories, ending with Unknown for unclassified cases.
    /// </summary>
    public enum Metamorphosis

    {

        ChainBreak,

        Thikness,

        PositionAndRotation,

        OneWallShapeChanged,

        Unknown

    }

}
