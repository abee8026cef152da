/*
 * Holds one curve's type and its inscribed creation options, creating default options on first
 * read and keeping the options' spiral type in step with the curve type. Clone rebuilds the
 * options from their values so the copy shares no options object with the source. Equals compares
 * the type, the three create flags, and the lengths and radius rounded to seven decimals. ToString
 * writes the same fields, unrounded, as slash-separated text.
 */
using System;
using System.Globalization;
using CurveDrawerNS.Misc;
using BralaVik.Common;
using BralaVik.Curves.Spirals.InscribedCurves;

namespace CurveDrawerNS.Entities.Data
{
    public class CurveSettings
    {
        /// <summary>
        /// Stays null until the property getter creates defaults or a setter assigns options.
        /// </summary>
        private InscribedCreationOptions _inscribedCreationOptions;
        /// <summary>
        /// Assigned directly, so the setter's mapping is skipped; the default options still use
        /// Clothoid, which is what Arc maps to.
        /// </summary>
        private AssociatedSpiralType _curveType = AssociatedSpiralType.Arc;

        public CurveSettings() { }

        /// <summary>
        /// Only the radius is copied from the arc; the getter first creates default options, and
        /// the curve type stays Arc.
        /// </summary>
        public CurveSettings(Autodesk.Revit.DB.Arc arc)
        {
            InscribedCreationOptions.Radius = arc.Radius;
        }
         
        public AssociatedSpiralType CurveType
        {
            get => _curveType;
            // For values other than Arc the cast goes by numeric value, so each such type must
            // have the same number in SpiralType.
            set
            {
                _curveType = value;
                InscribedCreationOptions.SpiralType = (SpiralType)(value.Equals(AssociatedSpiralType.Arc)
                    ? AssociatedSpiralType.Clothoid
                    : value);
            }
        }

        public InscribedCreationOptions InscribedCreationOptions
        {
            // The three zero arguments are the radius and the in and out spiral lengths, in the
            // order Clone passes them.
            get => _inscribedCreationOptions ??= new InscribedCreationOptions(SpiralType.Clothoid, 0, 0, 0)
                {
                    CreateSpiralIn = true, CreateArc = true, CreateSpiralOut = true
                }
            ;
            set => _inscribedCreationOptions = value;
        }
        
        /// <summary>
        /// Setting CurveType on the copy already creates default options through the getter; those
        /// are replaced afterwards by the copied options.
        /// </summary>
        public CurveSettings Clone()
        {
            // Arc becomes Clothoid before building the options; other types are cast to the
            // spiral type of the same value.
            var spiralType = CurveType.Equals(AssociatedSpiralType.Arc)
                ? SpiralType.Clothoid
                : (SpiralType)CurveType;

            //Первичная инициализация
            var curveSettings = new CurveSettings()
            {
                CurveType = CurveType,
            };

            //Созданет глубоко копированный объект
            var inscribedCreationOptions = new InscribedCreationOptions(spiralType,
                InscribedCreationOptions.Radius,
                InscribedCreationOptions.SpiralLengthIn,
                InscribedCreationOptions.SpiralLengthOut)
            {
                CreateSpiralIn = InscribedCreationOptions.CreateSpiralIn,
                CreateArc = InscribedCreationOptions.CreateArc,
                CreateSpiralOut = InscribedCreationOptions.CreateSpiralOut
            };

            // Assigning through the setter keeps the spiral type just set by CurveType instead of
            // resetting it.
            curveSettings.InscribedCreationOptions = inscribedCreationOptions;
            return curveSettings;
        }
        
        public override bool Equals(object obj)
        {
            if (obj is not CurveSettings setting)
            {
                return false;
            }

            // Rounding hides tiny floating-point differences, so 10.00000001 and 10.00000004 both
            // round to 10 and are equal, while 10.0000001 and 10.0000002 differ.
            const int precision = 7;
            return CurveType == setting.CurveType
                   && InscribedCreationOptions.CreateSpiralIn == setting.InscribedCreationOptions.CreateSpiralIn
                   && InscribedCreationOptions.CreateArc == setting.InscribedCreationOptions.CreateArc
                   && InscribedCreationOptions.CreateSpiralOut == setting.InscribedCreationOptions.CreateSpiralOut
                   && Math.Round(InscribedCreationOptions.SpiralLengthIn, precision) ==
                   Math.Round(setting.InscribedCreationOptions.SpiralLengthIn, precision)
                   && Math.Round(InscribedCreationOptions.Radius, precision) ==
                   Math.Round(setting.InscribedCreationOptions.Radius, precision)
                   && Math.Round(InscribedCreationOptions.SpiralLengthOut, precision) ==
                   Math.Round(setting.InscribedCreationOptions.SpiralLengthOut, precision)
                ;
        }

        /// <summary>
        /// A type numbered 1 with all three parts on, lengths 10 and radius 100.5 gives
        /// "1/111/10/100.5/10"; the invariant culture keeps the dot as decimal separator.
        /// </summary>
        public override string ToString()
        {
            return $"{(int)CurveType}/{GetStringOptions(InscribedCreationOptions)}";
        }

        private static string GetStringOptions(InscribedCreationOptions and)
        {
            // Each flag becomes 0 or 1 and they are joined without separators in the order in,
            // arc, out.
            return $"{Convert.ToInt32(and.CreateSpiralIn)}{Convert.ToInt32(and.CreateArc)}{Convert.ToInt32(and.CreateSpiralOut)}/" +
                   $"{and.SpiralLengthIn.ToString(CultureInfo.InvariantCulture)}/{and.Radius.ToString(CultureInfo.InvariantCulture)}/" +
                   $"{and.SpiralLengthOut.ToString(CultureInfo.InvariantCulture)}";
        }
    }
}
