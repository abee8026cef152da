namespace WalEditorAdvanced.Enums

{

    public static class TextConst

    {

        public const string sharedText = "Shared";

        public const string Cut_Item_Text = "Cut_Item_";

        public const string DoNotEditManuallyText = "(do not edit manually)";





    }

}
