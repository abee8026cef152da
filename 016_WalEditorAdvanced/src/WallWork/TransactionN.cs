namespace WalEditorAdvanced.WallWork
{
    /// <summary>
    /// The names of the wall work's transactions, and the text that marks an instance made for a wall.
    /// Their texts are not given anywhere: each is its key as text.
    /// </summary>
    internal static class TransactionN
    {
        public const string CutTransactionName = nameof(CutTransactionName);
        public const string Delete2milliTransactionName = nameof(Delete2milliTransactionName);
        public const string IsForWallText = nameof(IsForWallText);
        public const string UnconnectTransactionName = nameof(UnconnectTransactionName);
    }
}
