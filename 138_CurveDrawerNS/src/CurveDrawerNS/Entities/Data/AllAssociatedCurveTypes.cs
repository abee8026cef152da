/*
 * Builds, once when the type is first used, the static list of curve-type items for a dropdown,
 * each pairing a localised label with a spiral type. The seven spiral entries are sorted by their
 * displayed label, so their order follows the active language. Arc and then a hidden Various entry
 * are inserted in front afterwards, which leaves Various at index 0 and Arc at index 1. A label
 * falls back to English text when there is no translation table instance or the lookup returns
 * null.
 */
namespace CurveDrawerNS.Entities.Data
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using CurveDrawerNS.Entities.MultilangManagerNS;
    using CurveDrawerNS.Misc;

    public static class AllAssociatedCurveTypes
    {
        /// <summary>
        /// List of curve types.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static List<AssociatedCurveTypeItem> curveTypes = new List<AssociatedCurveTypeItem>();
        static AllAssociatedCurveTypes()
        {
            // These adds go through the property, which relies on the field initialiser having
            // already created the list before this constructor body runs.
            CurveTypes.Add(new AssociatedCurveTypeItem(MultiLangTable.GetInstance()?.GetTranslation(MultiLangKey.LblClothoid) ?? "Clothoid", AssociatedSpiralType.Clothoid));
            CurveTypes.Add(new AssociatedCurveTypeItem(MultiLangTable.GetInstance()?.GetTranslation(MultiLangKey.LblBloss) ?? "Bloss", AssociatedSpiralType.Bloss));
            CurveTypes.Add(new AssociatedCurveTypeItem(MultiLangTable.GetInstance()?.GetTranslation(MultiLangKey.LblCubicParabola) ?? "Cubic Parabola", AssociatedSpiralType.CubicParabola));
            CurveTypes.Add(new AssociatedCurveTypeItem(MultiLangTable.GetInstance()?.GetTranslation(MultiLangKey.LblSinusoidalCurves) ?? "Sinusoidal Curves", AssociatedSpiralType.Sinusoid));
            CurveTypes.Add(new AssociatedCurveTypeItem(MultiLangTable.GetInstance()?.GetTranslation(MultiLangKey.LblSineHalfWaveDiminishingTangent) ?? "Sine Half-Wave Diminishing Tangent", AssociatedSpiralType.SineHalfWave));
            CurveTypes.Add(new AssociatedCurveTypeItem(MultiLangTable.GetInstance()?.GetTranslation(MultiLangKey.LblJapaneseCubic) ?? "Japanese Cubic", AssociatedSpiralType.JapaneseCubic));
            CurveTypes.Add(new AssociatedCurveTypeItem(MultiLangTable.GetInstance()?.GetTranslation(MultiLangKey.LblBiquadratic) ?? "Biquadratic", AssociatedSpiralType.Biquadratic));
            // OrderBy is stable, so two equal labels keep the order in which they were added
            // above.
            CurveTypes = CurveTypes.OrderBy(x => x.Name).ToList();

            CurveTypes.Insert(0, new AssociatedCurveTypeItem(MultiLangTable.GetInstance()?.GetTranslation(MultiLangKey.LblArc) ?? "Arc", AssociatedSpiralType.Arc));
            // Inserted last so that it ends up first, and marked not visible, while still staying
            // in the list.
            CurveTypes.Insert(0, new AssociatedCurveTypeItem(MultiLangTable.GetInstance()?.GetTranslation(MultiLangKey.LblVarious) ?? "Various", AssociatedSpiralType.Various) { IsVisible = false });
        }

        /// <summary>
        /// Gets or sets list of curve types.
        /// </summary>
        public static List<AssociatedCurveTypeItem> CurveTypes { get => curveTypes; set => curveTypes = value; }
    }
}
