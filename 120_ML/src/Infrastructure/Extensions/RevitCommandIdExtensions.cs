using ML.Infrastructure.Enums;

namespace ML.Infrastructure.Extensions
{
    public static class RevitCommandIdExtensions
    {
        /// <summary>
        /// The command's name in the user's language (the language file beside the add-in); without
        /// a translation the name comes back as it is.
        /// </summary>
        public static string StrLoc(this RevitCommandId commandId)
        {
            return LoadTexst.Instance.GetLangValue(commandId.ToString());
        }
    }
}
