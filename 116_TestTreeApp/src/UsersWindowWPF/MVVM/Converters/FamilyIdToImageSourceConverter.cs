/*
 * A one-way WPF binding converter that turns a symbol id string into the matching family picture.
 * It looks the picture up in the shared FamilyCollectionKeeper list.
 */
using System;
using System.Linq;
using System.Text;

using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using TestTreeApp.UsersWindowWPF.MVVM.Entities;

namespace TestTreeApp.UsersWindowWPF.MVVM.Converters
{
    public class FamilyIdToImageSourceConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string symbId = value as string;
            ImageSource imgSourse = null;

            // If the shared list has not been assigned yet, the converter returns null and no
            // image is shown.
            if (FamilyCollectionKeeper.Families != null)
            {
                // FirstOrDefault() gives a null image when no family has this id.
                if (CollectionChecks.fh(FamilyCollectionKeeper.Families))
                {
                    // A match compares each family's SymbId.ToString() with the bound string, so
                    // the binding has to supply the id in that same text form.
                    imgSourse = FamilyCollectionKeeper.Families
                        .Where(x => x.SymbId.ToString() == (symbId))
                        .Select(x => x.Picture)
                        .FirstOrDefault();
                }
            }

            return imgSourse;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
