/*
 * Maps a family name bound in WPF to an image by searching the families of the ScatterViewModel
 * held in ExternalEventHandler.viewModel. A non-string value, a missing or empty family list, or a
 * name that matches no family all give null. Converting back is not supported.
 */
using System;
using LineScatterIoC;
using System.Globalization;

namespace ScatterOptions
{
    internal sealed partial class FamilyImageConverter : System.Windows.Data.IValueConverter
    {
        public FamilyImageConverter() { }
        object System.Windows.Data.IValueConverter.Convert(object f, System.Type t, object x, CultureInfo y)
        {
            FamilyNameHolder @as = new();
            System.Windows.Media.ImageSource by = null;
            @as.familyName = f as System.String;
            bool @if = @as.familyName != null;
            if (@if)
            {
                ScatterViewModel on = ExternalEventHandler.viewModel;
                // @do is null when there is no view model or no family list, and GetValueOrDefault
                // turns that into false, so both cases skip the search.
                System.Nullable<bool> @do;
                if (on == null)
                {
                    @do = default(System.Nullable<bool>);
                }
                else
                {
                    System.Collections.ObjectModel.ObservableCollection<FamilySymbolViewModel> @or = on.Families;
                    @do = (@or == null) ? default(System.Nullable<bool>): new System.Nullable<bool>(System.Linq.Enumerable.Any(@or));
                }
                bool @in = @do.GetValueOrDefault();
                // The first family whose Matches accepts the name supplies the image. With no
                // match, FirstOrDefault gives null.
                if (@in)
                {
                    by = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(ExternalEventHandler.viewModel.Families, @as.Matches), ImageSelectorCache.Instance.SelectImage));
                }
            }
            return by;
        }

        object System.Windows.Data.IValueConverter.ConvertBack(object f, System.Type t, object x, CultureInfo y)
        {
            throw new System.NotSupportedException();
        }
        [Serializable]
        private sealed partial class ImageSelectorCache
        {
            /// <summary>
            /// One shared instance provides the SelectImage method that the query uses as its
            /// projection.
            /// </summary>
            public static readonly ImageSelectorCache Instance = new();
            public static Func<FamilySymbolViewModel, System.Windows.Media.ImageSource> ImageSelector;
        }
        private sealed partial class FamilyNameHolder
        {
            public System.String familyName;
        }
    }
}
