namespace FindMyHost.Properties
{
    /// <summary>
    /// The host finder's texts (transaction names, messages). Their resource file is in no part, so
    /// each text is its resource name.
    /// </summary>
    internal static class OtherResources
    {
        public static string FindMyHostCommandTransactionAllTimeExecuteTransactionFirstSubtask => nameof(FindMyHostCommandTransactionAllTimeExecuteTransactionFirstSubtask);
        public static string FindMyHostCommandTransactionAllTimeExecuteTransactionSecondSubtask => nameof(FindMyHostCommandTransactionAllTimeExecuteTransactionSecondSubtask);
        public static string FindMyHostCommandTransactionAllTimeExecuteTransactionTitle => nameof(FindMyHostCommandTransactionAllTimeExecuteTransactionTitle);
        public static string FindMyHostCommandTransactionCreateAssembly => nameof(FindMyHostCommandTransactionCreateAssembly);
        public static string FindMyHostCommandTransactionDeleteExistAssembly => nameof(FindMyHostCommandTransactionDeleteExistAssembly);
        public static string FindMyHostCommandTransactionFourthSubtask => nameof(FindMyHostCommandTransactionFourthSubtask);
        public static string FindMyHostCommandTransactionMoveToanotherAssembly => nameof(FindMyHostCommandTransactionMoveToanotherAssembly);
        public static string FindMyHostEntityNameEmpty => nameof(FindMyHostEntityNameEmpty);
        public static string FindMyHostFindHostErrorBody => nameof(FindMyHostFindHostErrorBody);
        public static string FindMyHostFindHostErrorTitle => nameof(FindMyHostFindHostErrorTitle);
    }
}
