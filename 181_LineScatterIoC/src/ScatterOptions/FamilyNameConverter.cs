/*
 * Maps a family name bound in WPF to the display name of the matching family in
 * ExternalEventHandler.viewModel.Families. Converting back is not supported.
 */
using System;
using LineScatterIoC;
using System.Globalization;
using System.Linq;

namespace ScatterOptions
{
    internal sealed partial class FamilyNameConverter : System.Windows.Data.IValueConverter
    {
        public FamilyNameConverter() { }

        object System.Windows.Data.IValueConverter.Convert(object f, System.Type t, object x, CultureInfo y)
        {
            FamilyNameBox @as = new();
            // Starts as empty text, which is returned for non-string input or when there is no
            // view model or no families. A search that finds no match returns null instead,
            // because FirstOrDefault over strings yields null.
            System.String by = string.Empty;
            @as.familyName = f as System.String;
            bool @if = @as.familyName != null;
            if (@if)
            {
                ScatterViewModel on = ExternalEventHandler.viewModel;
                // Null here means there is no view model or no family list, and both read as false
                // below.
                System.Nullable<bool> @do;
                if (on == null)
                {
                    @do = default(System.Nullable<bool>);
                }
                else
                {
                    System.Collections.ObjectModel.ObservableCollection<FamilySymbolViewModel> @or = on.Families;
                    @do = (@or == null) ? default(System.Nullable<bool>) : new System.Nullable<bool>(@or.Any());
                }
                bool @in = @do.GetValueOrDefault();
                if (@in)
                {
                    by = ExternalEventHandler.viewModel.Families.Where(@as.Matches).Select(NameSelectorCache.Instance.SelectName).FirstOrDefault();
                }
            }
            return by;
        }

        object System.Windows.Data.IValueConverter.ConvertBack(object f, System.Type t, object x, CultureInfo y)
        {
            throw new System.NotSupportedException();
        }

        [Serializable]
        private sealed partial class NameSelectorCache
        {
            /// <summary>
            /// One shared instance whose SelectName method projects each matching family to its
            /// name.
            /// </summary>
            public static readonly NameSelectorCache Instance = new();
            public static Func<FamilySymbolViewModel, System.String> NameSelector;
        }

        private sealed partial class FamilyNameBox
        {
            public System.String familyName;
        }
    }
}
