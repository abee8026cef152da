namespace ML.NewPickObjectAndOptionsBar.Resources
{
    public static class UiForTransactionDialogMessages
    {
        /// <summary>
        /// A prompt in the user's language (the language file beside the add-in); without a
        /// translation the text comes back as it is.
        /// </summary>
        public static string Message(string text) => LoadTexst.Instance.GetLangValue(text);
    }
}
