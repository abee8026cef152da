/*
 * Maps each curve-drawing or modify command name to its enum value and back, for lookups in either
 * direction. The name–value pairs are listed once in entries, and the constructor builds both
 * dictionaries from that list, so the two maps hold the same pairs. Lookups return null rather
 * than throwing when a key is absent.
 */
using CurveDrawerNS.Utils;
using System;
using System.Linq;
using CurveDrawerNS.Misc;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

class CurveModifyLookup
{
    private readonly Dictionary<string, object> valuesByName;
    private readonly Dictionary<object, string> namesByValue;

    /// <summary>
    /// Field initializers run before the constructor body, so this list is already filled when the
    /// dictionaries are built from it. The values mix EnvCurveType and ModifyType; boxed enums
    /// compare by type as well as value, so members of the two enums never collide even when their
    /// numbers match.
    /// </summary>
    private IList<ValueTuple<string, object>> entries=new List<ValueTuple<string, object>> {
        new ValueTuple<string, object>(StringCache.cwc(1629212901), EnvCurveType.Line),
        new ValueTuple<string, object>(StringCache.cwc(1629212921), EnvCurveType.Rectangle),
        new ValueTuple<string, object>(StringCache.cwc(1629212701), EnvCurveType.Circle),
        new ValueTuple<string, object>(StringCache.cwc(1629212735), EnvCurveType.ArcByThreePoints),
        new ValueTuple<string, object>(StringCache.cwc(1629212760), EnvCurveType.ArcByTangent),
        new ValueTuple<string, object>(StringCache.cwc(1629212795), EnvCurveType.LineFillet),
        new ValueTuple<string, object>(StringCache.cwc(1629214617), EnvCurveType.Nurb),
        new ValueTuple<string, object>(StringCache.cwc(1629214651), EnvCurveType.Ellipse),
        new ValueTuple<string, object>(StringCache.cwc(1629214682), EnvCurveType.PartialEllipse),
        new ValueTuple<string, object>(StringCache.cwc(1629214469), EnvCurveType.FromReference),
        new ValueTuple<string, object>(StringCache.cwc(1629214499), ModifyType.Offset),
        new ValueTuple<string, object>(StringCache.cwc(1629214515), ModifyType.MirrorByPicking),
        new ValueTuple<string, object>(StringCache.cwc(1629214540), ModifyType.MirrorByDrawing),
        new ValueTuple<string, object>(StringCache.cwc(1629214562), ModifyType.Move),
        new ValueTuple<string, object>(StringCache.cwc(1629214577), ModifyType.TrimExtendBoth),
        new ValueTuple<string, object>(StringCache.cwc(1629214357), ModifyType.Split),
        new ValueTuple<string, object>(StringCache.cwc(1629214372), ModifyType.Copy),
        new ValueTuple<string, object>(StringCache.cwc(1629214396), ModifyType.TrimExtend),
        new ValueTuple<string, object>(StringCache.cwc(1629214416), ModifyType.Delete),
        new ValueTuple<string, object>(StringCache.cwc(1629214443), ModifyType.FinishSketch),
        new ValueTuple<string, object>(StringCache.cwc(1629214210), ModifyType.CancelSketch),
        new ValueTuple<string, object>(StringCache.cwc(1629214237), ModifyType.Selection),
        new ValueTuple<string, object>(StringCache.cwc(1629214260), ModifyType.Paste),
        new ValueTuple<string, object>(StringCache.cwc(1629214272), ModifyType.PasteAlignedToLevels),
        new ValueTuple<string, object>(StringCache.cwc(1629214326), ModifyType.PasteToSelectedViews),
        new ValueTuple<string, object>(StringCache.cwc(1629214108), ModifyType.PasteToCurrentView),
        new ValueTuple<string, object>(StringCache.cwc(1629214128), ModifyType.PasteToSamePlace),
        new ValueTuple<string, object>(StringCache.cwc(1629214171), ModifyType.PasteToPickedLevel),
        new ValueTuple<string, object>(StringCache.cwc(1629213954), ModifyType.CutToClipboard),
        new ValueTuple<string, object>(StringCache.cwc(1629213968), ModifyType.CopyToClipboard),
        new ValueTuple<string, object>(StringCache.cwc(1629213999), ModifyType.Rotate),
        new ValueTuple<string, object>(StringCache.cwc(1629214008), ModifyType.Align)
    };
    public CurveModifyLookup()
    {
        // ToDictionary throws on a repeated key, so adding an entry whose name or whose value is
        // already listed makes construction fail.
        valuesByName = entries.ToDictionary(_ => _.Item1, _ => _.Item2);
        namesByValue = entries.ToDictionary(_ => _.Item2, _ => _.Item1);
    }
    public string NameOf(object value)
    {
        // Returns null for a value with no entry. Dictionary keys cannot be null, so a null
        // argument throws instead of returning null.
        return namesByValue.ContainsKey(value) ? namesByValue[value] : null;
    }
    public object ValueOf(string name)
    {
        // Names use the default string comparer, so matching is case-sensitive and must equal the
        // cached text exactly.
        return valuesByName.ContainsKey(name) ? valuesByName[name] : null;
    }
}
