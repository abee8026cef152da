/*
 * Maps enum values of T to display strings and back for WPF bindings, both for single values and
 * for whole sequences. A derived converter fills the two lookup dictionaries and the defaults.
 * Convert and ConvertBack then look up each value and fall back to a default when it is unknown.
 */
using FamilyThumbnail.UI.ImageCreation.ViewModel;
using FamilyThumbnail.UI.ImageCreation.ViewModel.Enums;
using PluginLib.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace FamilyThumbnail.UI.Converters
{
    public abstract class BaseConverter<T> : IValueConverter where T : Enum
    {
        protected const string _various = "Various";
        /// <summary>
        /// Lookup from display string to enum value, used by ConvertBack; it starts null, so a
        /// derived class must fill it before any conversion runs.
        /// </summary>
        protected Dictionary<string, T> _enums;
        protected Dictionary<T, string> _strings;
        protected T _defaultValue;
        protected string _defaultKey;

        protected BaseConverter()
        {
        }

        public object Convert(object _value, Type _targetType, object _parameter, System.Globalization.CultureInfo _culture)
        {
            // Sequences are tested before single values, so a bound list of T comes back as an
            // observable collection with each item mapped on its own.
            var assessmentEnumerable = _value as IEnumerable<T>;
            if (assessmentEnumerable is not null)
                return assessmentEnumerable.Select(s => ToDisplayString(s)).ToObservCollection();

            if (_value is T assessmentEnum)
                return ToDisplayString(assessmentEnum);

            return _defaultValue;
        }

        public object ConvertBack(object _value, Type _targetType, object _parameter, System.Globalization.CultureInfo _culture)
        {

            var stringList = _value as IEnumerable<string>;
            if (stringList is not null)
                return stringList.Select(s => ToEnumValue(s)).ToObservCollection();

            var str = _value as string;
            if (str is not null)
                return ToEnumValue(str);

            return _defaultKey;
        }

        private string ToDisplayString(T b)
        {
            // An enum value missing from the lookup yields _defaultKey instead of throwing.
            if (_strings.ContainsKey(b))
                return _strings[b];
            else return _defaultKey;
        }

        private T ToEnumValue(string b)
        {
            if (_enums.ContainsKey(b))
                return _enums[b];
            else return _defaultValue;
        }
    }
}
