/*
 * Provides the default tag entries and the translation helper used across the add-in. Tag names
 * are stored as untranslated sentence keys, except the custom entry, whose name wraps one
 * translated key between two fixed keys. Localizer prefers the MultiLan JSON file named in
 * ApplicationSettings and otherwise reads the embedded LocalizedMessages resources.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using Autodesk.Revit.DB;
using AssemblyContentParameterSettings;
using AssemblyContentParameterSettings.Handlers;
using AssemblyContentParameterSettings.MainBL;

namespace AssemblyContentParameterSettings
{
    sealed class TagItem
    {
        private string _Name;
        private bool _IsCustom = false;
        public TagItem() { }
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public bool IsCustom
        {
            get { return _IsCustom; }
            set { _IsCustom = value; }
        }
    }

    static class DefaultTagList
    {
        /// <summary>
        /// Returns a new list of six tags on each call; only the last one is marked custom.
        /// </summary>
        internal static List<TagItem> CreateDefaultTags()
        {
            List<TagItem> _result = new List<TagItem>
            {
                new TagItem() { Name = MultiLanSentences.YPXUP3X },
                new TagItem() { Name = MultiLanSentences.YPXUP3J },
                new TagItem() { Name = MultiLanSentences.YPXUP3K },
                new TagItem() { Name = MultiLanSentences.YPXUP3H },
                new TagItem() { Name = MultiLanSentences.YPXUP3I },
                new TagItem() { Name = MultiLanSentences.YPXUP3F + Localizer.Translate(MultiLanSentences.YPXUP3X) + MultiLanSentences.YPXUP3G, IsCustom = true }
            };
            List<TagItem> _returnResult = _result;
            return _returnResult;
        }
    }

    #region Translate
    internal static class Localizer
    {
        private static MultiLan.MultiLan mltLang;
        /// <summary>
        /// The file's existence is checked on every call, but the MultiLan instance is built once
        /// from the path seen first and reused afterwards. If the file is absent, the key is looked
        /// up for the current UI culture, and a key with no entry yields null.
        /// </summary>
        internal static String Translate(String _locID)
        {
            String _result = String.Empty;
            if (System.IO.File.Exists(ApplicationSettings.MultiLangJsonFile))
            {
                if (mltLang == null)
                    mltLang = new MultiLan.MultiLan(ApplicationSettings.MultiLangJsonFile);
                _result = mltLang.Translate(_locID);
            }
            else
            {
                _result = LocalizedMessages.GetResourceManager().GetString(_locID);
            }
            return _result;
        }
    }

    #endregion Translate
}
