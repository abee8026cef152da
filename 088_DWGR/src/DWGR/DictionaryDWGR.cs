/*
 * Supplies the text of a reference dialog as static properties: title, main instruction, content
 * and labels for three command links. Each property passes a fixed key to Translate on one shared
 * MultiLan object, which is built from a .lang file.
 */
using System.IO;

namespace DWGR
{
    public static class DictionaryDWGR
    {
        /// <summary>
        /// The path stays relative, so where it points depends on the current working directory at
        /// the moment the file is opened.
        /// </summary>
        public const string LANG_PATH = ".\\Lang";
        /// <summary>
        /// Created during static initialization, the first time any member of this class is
        /// touched, so a problem with the language file surfaces there.
        /// </summary>
        public static MultiLan.MultiLan multiLan = new MultiLan.MultiLan(Path.Combine(LANG_PATH, "Multi_DWGR.lang"));

        public static string titleReferanceDialog
        {
            // Translate is called again on every get, and nothing is cached in this class.
            get
            {
                return multiLan.Translate("titleReferenceDialog");
            }
        }

        public static string RefDialogMainInstruction
        {
            get
            {
                return multiLan.Translate("refDialogMainInstruction");
            }
        }

        public static string RefDialogMainContent
        {
            get
            {
                return multiLan.Translate("refDialogMainContent");
            }
        }

        /// <summary>
        /// Each command link label is split in two, fetched under separate Part1 and Part2 keys
        /// that callers combine.
        /// </summary>
        public static string RefDialogCommandLink1Part1
        {
            get
            {
                return multiLan.Translate("refDialogCommandLink1Part1");
            }
        }

        public static string RefDialogCommandLink1Part2
        {
            get
            {
                return multiLan.Translate("refDialogCommandLink1Part2");
            }
        }

        public static string RefDialogCommandLink2Part1
        {
            get
            {
                return multiLan.Translate("refDialogCommandLink2Part1");
            }
        }

        public static string RefDialogCommandLink2Part2
        {
            get
            {
                return multiLan.Translate("refDialogCommandLink2Part2");
            }
        }

        public static string RefDialogCommandLink3Part1
        {
            get
            {
                return multiLan.Translate("refDialogCommandLink3Part1");
            }
        }

        public static string RefDialogCommandLink3Part2
        {
            get
            {
                return multiLan.Translate("refDialogCommandLink3Part2");
            }
        }
    }
}
