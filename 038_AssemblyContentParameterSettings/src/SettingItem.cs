/*
 * Defines setting options that each carry a name plus enabled, visible and required flags, and a
 * factory for the three default options. Each option keeps its flags in private fields reached
 * through Get/Set method pairs, and Clone builds a separate copy through those same methods. The
 * default names come from Localizer, so they follow whichever translation source is active.
 */
using System.Collections.Generic;
using System.Linq;
using AssemblyContentParameterSettings;
using AssemblyContentParameterSettings.Handlers;
using AssemblyContentParameterSettings.MainBL;

namespace AssemblyContentParameterSettings
{
    sealed class SettingItem
    {
        private string _Sign;
        private bool _openIp = false;
        private bool _isFrameti = false;
        private bool _openAR = false;

        public SettingItem() { }

        /// <summary>
        /// The value is stored in _Sign; nothing else in the class writes that field.
        /// </summary>
        public string Name
        {
            get { return _Sign; }
            set { _Sign = value; }
        }

        /// <summary>
        /// The option's radio value; the default options carry none.
        /// </summary>
        public string RBvalue { get; set; }

        public bool GetEnabled()
        {
            return _openIp;
        }

        public void SetEnabled(bool _enable)
        {
            _openIp = _enable;
        }

        public bool GetVisible()
        {
            return _isFrameti;
        }

        public void SetVisible(bool _enable)
        {
            _isFrameti = _enable;
        }

        public bool GetRequired()
        {
            return _openAR;
        }

        public void SetRequired(bool _enable)
        {
            _openAR = _enable;
        }

        /// <summary>
        /// Copies Name and the three flags into a new instance, so later changes to the copy leave
        /// the original as it was.
        /// </summary>
        internal SettingItem Clone()
        {
            SettingItem _cloneObj = new SettingItem
            {
                Name = this.Name
            };

            _cloneObj.SetEnabled(this.GetEnabled());
            _cloneObj.SetVisible(this.GetVisible());
            _cloneObj.SetRequired(this.GetRequired());

            return _cloneObj;
        }
    }

    static class DefaultOptions
    {
        /// <summary>
        /// Builds a fresh list on each call, with exactly one flag set per item: the first is
        /// required, the second enabled and the third visible. All other flags keep their false
        /// defaults.
        /// </summary>
        internal static List<SettingItem> CreateDefaultOptions()
        {
            List<SettingItem> _result = new List<SettingItem>();
            _result.Add(new SettingItem() { Name = Localizer.Translate(MultiLanSentences.YPXUPLW) });
            _result.Add(new SettingItem() { Name = Localizer.Translate(MultiLanSentences.YPXUPUW) });
            _result.Add(new SettingItem() { Name = Localizer.Translate(MultiLanSentences.YPXUP3X) });
            _result.ElementAt(0).SetRequired(true);
            _result.ElementAt(1).SetEnabled(true);
            _result.ElementAt(2).SetVisible(true);
            List<SettingItem> _returnResult = _result;

            return _returnResult;
        }
    }
}
