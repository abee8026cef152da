/*
 * Translates a MultiLangKey into display text for WPF bindings through the converter's translator
 * field. The bound value is ignored: the key comes from the converter parameter.
 */
using System;
using System.Windows.Data;
using CurveDrawerNS;
using CurveDrawerNS.Entities.MultilangManagerNS;

namespace Converters
{


  internal class MultiLangKeyConverter : IValueConverter
  {
    private readonly IMultiLangTranslator _multiLang;

    public object Convert(object value, System.Type type, object extraValue,
            System.Globalization.CultureInfo cultureInfo)
    {
      // A missing parameter or one that is not a MultiLangKey yields null.
      if ( extraValue == null )
        return null;
      MultiLangKey multiLangKey;
      if ( extraValue is MultiLangKey )
        multiLangKey = (MultiLangKey) extraValue;
      else
        return null;
      // Translate2 receives the key taken from the parameter.
      return _multiLang.Translate2( multiLangKey );
    }

    public object ConvertBack( object value, System.Type type,
        object extraValue, System.Globalization.CultureInfo cultureInfo )
    {
      throw new NotImplementedException();
    }
  }
}
