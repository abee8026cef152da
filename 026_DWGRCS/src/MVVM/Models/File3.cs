using DWGRCS.Translation;

namespace DWGRCS.MVVM.Models
{
    /// <summary>
    /// The block selection's texts (the message shown when a block is picked before a family is
    /// chosen, and the handler's name), translated through the tool's language file; a text the file
    /// lacks comes back as its key.
    /// </summary>
    public static class File3
    {
        public static string Location => Dictionary.multiLan.Translate("File3.Location");

        public static string Line1 => Dictionary.multiLan.Translate("File3.Line1");

        public static string Line2 => Dictionary.multiLan.Translate("File3.Line2");

        public static string Line3 => Dictionary.multiLan.Translate("File3.Line3");
    }
}
