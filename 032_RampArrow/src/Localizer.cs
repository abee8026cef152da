using System.Collections.Generic;
using System.IO;
using System.Reflection;
using RampArrow.Common.MultilangManagerNS;

namespace RampArrow
{
    /// <summary>
    /// Texts of the ramp arrow: the language file beside the assembly, else the built-in defaults.
    /// </summary>
    internal static class Localizer
    {
        private const string FileName = nameof(RampArrow);

        private static MultiLan.MultiLan multiLangManager;

        private static readonly Dictionary<MultiLangKey, string> defaults = new Dictionary<MultiLangKey, string>
        {
            { MultiLangKey.FilterSelectRampText, "Select ramps" },
            { MultiLangKey.MsgMessageArrowInvisibleText, "The ramp arrow is not visible in this view." },
            { MultiLangKey.MsgMessageCiclicRampText, "The arrow cannot be built on a closed ramp." },
            { MultiLangKey.MsgMessageCopyText, "The ramp arrow was copied with its ramp." },
            { MultiLangKey.MsgMessageErrorText, "The ramp arrow could not be rebuilt; it was moved back." },
            { MultiLangKey.MsgMessageExtendedArrowIsNotAllowedText, "An extended arrow is not allowed on this ramp." },
            { MultiLangKey.MsgMessageMoveCommonArrowText, "A plain ramp arrow cannot be moved." },
            { MultiLangKey.MsgMessagePointIsOutCaptionText, "Delete the arrow" },
            { MultiLangKey.MsgMessagePointIsOutText, "The arrow's point is out of the ramp's boundary." },
            { MultiLangKey.TransactModifyAllText, "Modify all ramp arrows" },
            { MultiLangKey.TransactRampArrowText, "Ramp arrow" },
        };

        /// <summary>
        /// A blank or untranslated text gives the built-in one.
        /// </summary>
        public static string Translate2(MultiLangKey multiLangKey)
        {
            if (multiLangManager == null)
                multiLangManager = new MultiLan.MultiLan(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), FileName));
            string text = multiLangManager.Translate(multiLangKey.ToString());
            if (!string.IsNullOrWhiteSpace(text) && text != multiLangKey.ToString())
                return text;
            return defaults.TryGetValue(multiLangKey, out string value) ? value : string.Empty;
        }
    }
}
