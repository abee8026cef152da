/*
 * Maps translated display names to DisplayStyleX values for BaseConverter. It fills both lookup
 * directions and sets Various and "NULL" as the defaults.
 */
using System.Collections.Generic;
using FamilyThumbnail.UI.Converters;
using PluginLib.Utils;

namespace FamilyThumbnail.UI.ImageCreation.ViewModel.Enums
{
    public class DisplayStyleToStringConvertor : BaseConverter<DisplayStyleX>
    {
        public DisplayStyleToStringConvertor()
        {
            // Every translated label must be distinct, because Add in the initializer throws on a
            // duplicate key.
            _enums = new Dictionary<string, DisplayStyleX>
            {
                {TranslationHelper.Translate("Wireframe"), DisplayStyleX.Wireframe},
                {TranslationHelper.Translate("HLR"), DisplayStyleX.HLR},
                {TranslationHelper.Translate("Shading"), DisplayStyleX.Shading},
                {TranslationHelper.Translate("Flat Colors"), DisplayStyleX.FlatColors},
                {TranslationHelper.Translate("Realistic"), DisplayStyleX.Realistic},
                {TranslationHelper.Translate("Textures"), DisplayStyleX.Textures},
                {TranslationHelper.Translate("ByFamily"), DisplayStyleX.ByFamily},
                {TranslationHelper.Translate("ByType"), DisplayStyleX.ByType},
                {TranslationHelper.Translate("Various"), DisplayStyleX.Various}
            };
            // Reverse map from enum to label, built from the same pairs so the two directions
            // agree.
            _strings = _enums.RevDict();
            _defaultValue = DisplayStyleX.Various;
            _defaultKey = "NULL";
        }
    }
}
