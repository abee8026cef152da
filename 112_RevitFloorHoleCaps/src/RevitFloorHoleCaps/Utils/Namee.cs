using RevitFloorHoleCaps.Entities.MultilangManagerNS;
using RevitFloorHoleCaps.IoC;

namespace RevitFloorHoleCaps.Utils
{
    /// <summary>
    /// The names the aligner gives its progress bar and transactions, in the user's language.
    /// </summary>
    internal static class Namee
    {
        internal static string AlignWithTopographyProgressBar => Translate(MultiLangKey.ProgressBarTitle);

        internal static string AlignWithTopographyTransactionName => Translate(MultiLangKey.TransactionName);

        internal static string DrawLinesFromMeshForDirectShapesTransactionName => Translate(MultiLangKey.TransactionName);

        private static string Translate(MultiLangKey key) => IoCContainer.ResolveMain<ITextTranslator>().Translate2(key);
    }
}
