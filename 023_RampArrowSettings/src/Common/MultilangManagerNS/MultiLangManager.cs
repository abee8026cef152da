using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace RampArrowSettings.Common.MultilangManagerNS
{
    /// <summary>
    /// Texts of the ramp arrow's settings window: the language file beside the assembly, else the
    /// built-in defaults.
    /// </summary>
    public static class MultiLangManager
    {
        private const string FileName = nameof(RampArrowSettings);

        private static MultiLan.MultiLan _multiLang;

        private static readonly Dictionary<MultiLangKey, string> _defaultDict = new Dictionary<MultiLangKey, string>()
        {
            { MultiLangKey.BtnApplyText, "Apply" },
            { MultiLangKey.BtnCancelText, "Cancel" },
            { MultiLangKey.BtnOkText, "OK" },
            { MultiLangKey.CaptionRampArrowSettings, "Ramp arrow settings" },
            { MultiLangKey.LbArrowAngleText, "Arrow angle" },
            { MultiLangKey.LbArrowSizeText, "Arrow size" },
            { MultiLangKey.LbCombineMultipleArrowsText, "Combine multiple arrows" },
            { MultiLangKey.LbExtentionToBoundaryText, "Extend to boundary" },
            { MultiLangKey.LbLineTypeText, "Line type" },
            { MultiLangKey.LbShowArrowsBeforeLandingText, "Show arrows before landing" },
            { MultiLangKey.MsgCaptionMessage, "Message" },
            { MultiLangKey.MsgInputCorrectValueText, "Enter a correct value" },
            { MultiLangKey.TransactCreateDetailLineText, "Create detail line" },
            { MultiLangKey.TransactSaveSettingsText, "Save ramp arrow settings" },
        };

        public static Icon GetIcon()
        {
            return MultiLan.ResourceConfigurator.WinIcon;
        }

        /// <summary>
        /// A blank or untranslated text gives the built-in one.
        /// </summary>
        public static string GetValue(MultiLangKey multiLangKey)
        {
            string res = _multiLang?.Translate(multiLangKey.ToString());
            if (!string.IsNullOrWhiteSpace(res) && res != multiLangKey.ToString())
            {
                return res;
            }
            return _defaultDict.TryGetValue(multiLangKey, out string text) ? text : string.Empty;
        }

        public static void Init()
        {
            _multiLang = new MultiLan.MultiLan(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), FileName));
        }
    }
}
