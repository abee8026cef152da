/*
 * Builds a tooltip label for a drawing or editing command given as a boxed enum value. GetTitle
 * turns a ModifyType or EnvCurveType into a translated title. BuildLabel then asks the lookup for
 * a key and loads that key's entries through the localized strings. If any text results, it
 * appends the entries joined and wrapped between two fixed strings. When no key, no list or only
 * blank text comes back, the label is the title alone.
 */
using CurveDrawerNS.Entities.MultilangManagerNS;
using CurveDrawerNS.Misc;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class TooltipBuilder
{
    private readonly ILocalizedStrings strings;
    private readonly CurveModifyLookup lookup;
    private readonly IMultiLangTranslator translator;

    /// <summary>
    /// The argument is expected to be a boxed ModifyType or EnvCurveType. Anything else gets an
    /// empty title, but entries found by the lookup are still appended to it.
    /// </summary>
    public string BuildLabel(object a)
    {
        string text2 = GetTitle(a);
        string a2;
        // A null or blank key from the lookup means the command has no extra entries.
        string text3 = lookup.NameOf(a);

        if (string.IsNullOrWhiteSpace(text3))
        {
            a2 = text2;
        }
        else
        {
            string text4 = JoinEntries(text3);
            // Covers both a null list and an empty one, for which string.Join gives an empty
            // string.
            if (string.IsNullOrWhiteSpace(text4))
            {
                a2 = text2;
            }
            else
            {
                // Example: a title T with entries A and B gives T, the opening fixed string, A and
                // B joined by the separator, then the closing fixed string.
                a2 = text2 + rc.cwc(1629214027) + text4 + rc.cwc(1629214032);
            }
        }

        return a2;
    }

    /// <summary>
    /// Returns null when the strings source gives no list for the key. Otherwise it returns all
    /// entries in list order with one fixed separator between each pair.
    /// </summary>
    private string JoinEntries(string a)
    {
        IList<string> list = strings.Load(a);
        string text;
        if (list == null)
        {
            text = null;
        }
        else
        {
            // A single entry comes back unchanged, with no separator.
            text = string.Join(rc.cwc(1629214040), list);
        }

        return text;
    }

    /// <summary>
    /// Maps each listed enum value to the translation of its tooltip key through Translate2.
    /// Unlisted values of either enum and objects of any other type give string.Empty rather than
    /// null.
    /// </summary>
    private string GetTitle(object a)
    {
        string result;

        object obj = a;
        // The is check matches only a boxed ModifyType, so an int of the same numeric value falls
        // through to the empty result.
        if (obj is ModifyType)
        {
            switch ((ModifyType)obj)
            {
                case ModifyType.Delete:
                    result = translator.Translate2(MultiLangKey.TltpDelete);
                    break;
                case ModifyType.Split:
                    result = translator.Translate2(MultiLangKey.TltpSplitElement);
                    break;
                case ModifyType.Move:
                    result = translator.Translate2(MultiLangKey.TltpMove);
                    break;
                case ModifyType.Copy:
                    result = translator.Translate2(MultiLangKey.TltpCopy);
                    break;
                case ModifyType.MirrorByPicking:
                    result = translator.Translate2(MultiLangKey.TltpMirrorPickAxis);
                    break;
                case ModifyType.MirrorByDrawing:
                    result = translator.Translate2(MultiLangKey.TltpMirrorDrawAxis);
                    break;
                case ModifyType.Offset:
                    result = translator.Translate2(MultiLangKey.TltpOffset);
                    break;
                case ModifyType.TrimExtend:
                    result = translator.Translate2(MultiLangKey.TltpTrimExtendSingleElement);
                    break;
                case ModifyType.TrimExtendBoth:
                    result = translator.Translate2(MultiLangKey.TltpTrimExtendToCorner);
                    break;
                case ModifyType.FinishSketch:
                    result = translator.Translate2(MultiLangKey.TltpFinishEditMode);
                    break;
                case ModifyType.CancelSketch:
                    result = translator.Translate2(MultiLangKey.TltpCancelEditMode);
                    break;
                case ModifyType.Selection:
                    result = translator.Translate2(MultiLangKey.TltpModify);
                    break;
                case ModifyType.Paste:
                    result = translator.Translate2(MultiLangKey.TltpPasteFromClipboard);
                    break;
                case ModifyType.PasteAlignedToLevels:
                    result = translator.Translate2(MultiLangKey.TltpAlignedToSelectedLevels);
                    break;
                case ModifyType.PasteToSelectedViews:
                    result = translator.Translate2(MultiLangKey.TltpAlignedToSelectedViews);
                    break;
                case ModifyType.PasteToCurrentView:
                    result = translator.Translate2(MultiLangKey.TltpAlignedToCurrentView);
                    break;
                case ModifyType.PasteToSamePlace:
                    result = translator.Translate2(MultiLangKey.TltpAlignedToSamePlace);
                    break;
                case ModifyType.PasteToPickedLevel:
                    result = translator.Translate2(MultiLangKey.TltpAlignedToPickedLevel);
                    break;
                case ModifyType.CopyToClipboard:
                    result = translator.Translate2(MultiLangKey.TltpCopyToClipboard);
                    break;
                case ModifyType.CutToClipboard:
                    result = translator.Translate2(MultiLangKey.TltpCutToClipboard);
                    break;
                case ModifyType.Align:
                    result = translator.Translate2(MultiLangKey.TltpAlign);
                    break;
                case ModifyType.Rotate:
                    result = translator.Translate2(MultiLangKey.TltpRotate);
                    break;
                // An undefined ModifyType value, such as one cast from an out-of-range integer,
                // gets no title.
                default:
                    result = string.Empty;
                    break;
            }
        }
        else if (obj is EnvCurveType)
        {
            // The same pattern applies to curve types, tried only when the value is not a
            // ModifyType.
            switch ((EnvCurveType)obj)
            {
                case EnvCurveType.Line:
                    result = translator.Translate2(MultiLangKey.TltpLine);
                    break;
                case EnvCurveType.Rectangle:
                    result = translator.Translate2(MultiLangKey.TltpRectangle);
                    break;
                case EnvCurveType.Circle:
                    result = translator.Translate2(MultiLangKey.TltpCircle);
                    break;
                case EnvCurveType.ArcByThreePoints:
                    result = translator.Translate2(MultiLangKey.TltpStartEndRadiusArc);
                    break;
                case EnvCurveType.ArcByTangent:
                    result = translator.Translate2(MultiLangKey.TltpTangentEndArc);
                    break;
                case EnvCurveType.LineFillet:
                    result = translator.Translate2(MultiLangKey.TltpFilletArc);
                    break;
                case EnvCurveType.Hermite:
                    result = translator.Translate2(MultiLangKey.TltpHermitSpline);
                    break;
                case EnvCurveType.Nurb:
                    result = translator.Translate2(MultiLangKey.TltpSpline);
                    break;
                case EnvCurveType.Ellipse:
                    result = translator.Translate2(MultiLangKey.TltpEllipse);
                    break;
                case EnvCurveType.PartialEllipse:
                    result = translator.Translate2(MultiLangKey.TltpPartialEllipse);
                    break;
                case EnvCurveType.FromReference:
                    result = translator.Translate2(MultiLangKey.TltpPickLines);
                    break;
                // These two curve types share the fillet curve title.
                case EnvCurveType.InscribedCurve:
                case EnvCurveType.LineFilletSpiral:
                    result = translator.Translate2(MultiLangKey.TltpFilletCurve);
                    break;
                case EnvCurveType.SpiralByTangent:
                    result = translator.Translate2(MultiLangKey.TltpTangentEndCurve);
                    break;
                // Any curve type not listed above shows an empty title.
                default:
                    result = string.Empty;
                    break;
            }
        }
        else
        {
            // The value is neither enum, so the title is empty.
            result = string.Empty;
        }

        return result;
    }
}
