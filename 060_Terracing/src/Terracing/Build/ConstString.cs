namespace Terracing.Build
{
    /// <summary>
    /// The fixed name of the transactions in which the terraces of one step are made.
    /// </summary>
    internal static class ConstString
    {
        public const string TransactionName = "Terracing";
    }
}
