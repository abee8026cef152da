/*
 * Maps translated display names to ViewDetailLevelX values for BaseConverter. The reverse map
 * comes from RevDict, with Various as the default value and "NULL" as the default key.
 */
using System.Collections.Generic;
using FamilyThumbnail.UI.Converters;
using PluginLib.Utils;

namespace FamilyThumbnail.UI.ImageCreation.ViewModel.Enums
{
    public class DetailLevelToStringConvertor : BaseConverter<ViewDetailLevelX>
    {
        public DetailLevelToStringConvertor()
        {
            // The collection initializer calls Add, so two labels that translate to the same text
            // would throw here.
            _enums = new Dictionary<string, ViewDetailLevelX>
            {
                {TranslationHelper.Translate("Coarse"), ViewDetailLevelX.Coarse},
                {TranslationHelper.Translate("Medium"), ViewDetailLevelX.Medium},
                {TranslationHelper.Translate("Fine"), ViewDetailLevelX.Fine},
                {TranslationHelper.Translate("ByFamily"), ViewDetailLevelX.ByFamily},
                {TranslationHelper.Translate("ByType"), ViewDetailLevelX.ByType},
                {TranslationHelper.Translate("Various"), ViewDetailLevelX.Various}
            };
            _strings = _enums.RevDict();
            _defaultValue = ViewDetailLevelX.Various;
            _defaultKey = "NULL";
        }
    }
}
