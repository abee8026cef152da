/*
 * Maps translated display names to ViewProjection values for BaseConverter. It covers the seven
 * concrete projections plus ByFamily, ByType and Various, and builds the reverse map with RevDict.
 */
using System.Collections.Generic;
using FamilyThumbnail.UI.Converters;
using PluginLib.Utils;

namespace FamilyThumbnail.UI.ImageCreation.ViewModel.Enums
{
    public class ViewProjectionToStringConvertor : BaseConverter<ViewProjection>
    {
        public ViewProjectionToStringConvertor()
        {
            // Most labels are translated from prefixed keys such as ViewProjection_Top. The last
            // three reuse the keys of the other converters. All resulting texts must differ, or
            // Add throws.
            _enums = new Dictionary<string, ViewProjection>
            {
                { TranslationHelper.Translate("ViewProjection_Top"), ViewProjection.Top },
                { TranslationHelper.Translate("ViewProjection_Front"), ViewProjection.Front },
                { TranslationHelper.Translate("ViewProjection_Back"), ViewProjection.Back },
                { TranslationHelper.Translate("ViewProjection_Right"), ViewProjection.Right },
                { TranslationHelper.Translate("ViewProjection_Left"), ViewProjection.Left },
                { TranslationHelper.Translate("ViewProjection_View3D"), ViewProjection.View3D },
                { TranslationHelper.Translate("ViewProjection_Section"), ViewProjection.Section },
                { TranslationHelper.Translate("ByFamily"), ViewProjection.ByFamily },
                { TranslationHelper.Translate("ByType"), ViewProjection.ByType },
                { TranslationHelper.Translate("Various"), ViewProjection.Various }
            };
            _strings = _enums.RevDict();
            // Various is the fallback value and "NULL" the fallback key, as in the other enum
            // converters.
            _defaultValue = ViewProjection.Various;
            _defaultKey = "NULL";
        }
    }
}
