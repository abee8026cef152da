/*
 * Builds, once per process in the static constructor, the shared list of transition types offered
 * for selection: seven spiral types sorted by name, preceded by Arc and a hidden Various entry.
 * The list sits in a static field behind a settable property, so every caller works on the same
 * instance until someone assigns a new one.
 */
using System.Collections.Generic;
using System.Linq;
using InsertCivilData;

namespace AlignmentCreator.Common.Data.Entities.CurveSettingsData;

/// <summary>
/// Предоставляет список всех существующих вариантов сопряжений
/// </summary>
public static class AllAssociatedCurveTypes
{

    #region Поля



    private static List<AssociatedCurveTypeItem> _curveTypes = new();

    #endregion

    #region Конструкторы



    static AllAssociatedCurveTypes()
    {

        CurveTypes.Add(new AssociatedCurveTypeItem("Clothoid", Enums.AssociatedSpiralType.Clothoid));
        CurveTypes.Add(new AssociatedCurveTypeItem("Bloss", Enums.AssociatedSpiralType.Bloss));
        CurveTypes.Add(new AssociatedCurveTypeItem("CubicParabola", Enums.AssociatedSpiralType.CubicParabola));
        CurveTypes.Add(new AssociatedCurveTypeItem("Sinusoid", Enums.AssociatedSpiralType.Sinusoid));
        CurveTypes.Add(new AssociatedCurveTypeItem("SineHalfWave", Enums.AssociatedSpiralType.SineHalfWave));
        CurveTypes.Add(new AssociatedCurveTypeItem("JapaneseCubic", Enums.AssociatedSpiralType.JapaneseCubic));
        CurveTypes.Add(new AssociatedCurveTypeItem("Biquadratic", Enums.AssociatedSpiralType.Biquadratic));
        // Only the seven spirals are sorted, and OrderBy produces a new list that replaces the
        // field. Both inserts that follow go to index 0, so the final order is Various, Arc, then
        // the sorted spirals.
        _curveTypes = _curveTypes.OrderBy(at => at.Name).ToList();
        
        
        CurveTypes.Insert(0, new AssociatedCurveTypeItem(LocalizationHelper.bfz("Arc"), Enums.AssociatedSpiralType.Arc));
        CurveTypes.Insert(0, new AssociatedCurveTypeItem("" + LocalizationHelper.bfz("Various") + "", Enums.AssociatedSpiralType.Various) {IsVisible = false});
    }



    #endregion
    #region Свойства



    public static List<AssociatedCurveTypeItem> CurveTypes { get => _curveTypes; set => _curveTypes = value; }



    #endregion
}
