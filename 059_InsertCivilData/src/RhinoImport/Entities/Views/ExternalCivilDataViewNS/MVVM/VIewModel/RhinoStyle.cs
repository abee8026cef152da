/*
 * Pairs a colour with a Revit object name and gives the colour a readable display name: a known
 * .NET colour name where the ARGB value matches one, otherwise its RGB components.
 */
namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    using InsertCivilData.Annotations;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using InsertCivilData.Annotations;
    using System.Runtime.CompilerServices;

    public class RhinoStyle : INotifyPropertyChanged
    {
        public RhinoStyle(Color color, string revitObjectName)
        {
            RevitObjectName = revitObjectName;
            Color = color;
        }

        public string RhinoObjectName => GetColorName();

        public string RevitObjectName { get; set; }

        public Color Color { get; set; }


        /// <summary>
        /// Builds a lookup from ARGB value to every KnownColor with that value. Several names can
        /// share a value, and the last one in enum order is taken; a match named HtmlDefault counts
        /// as no match. A colour with no match, such as (12,34,56), falls back to "12 34 56".
        /// </summary>
        public string GetColorName()
        {
            var rgbTolor = Enum.GetValues(typeof(KnownColor))
                .Cast<KnownColor>()
                .Select(Color.FromKnownColor)
                .ToLookup(c => c.ToArgb());
            // When nothing matches, LastOrDefault yields the default Color, which is empty,
            // so that case returns the RGB text.
            var namedColor = rgbTolor[Color.ToArgb()].ToList().LastOrDefault();

            if (!namedColor.IsEmpty && namedColor.Name != "HtmlDefault")
            {
                return namedColor.Name;
            }
            var clr = Color.R + " " + Color.G + " " + Color.B;
            return clr;
        }


        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
