/*
 * Two-way lookup between resource strings and EnvCurveType or ModifyType values. The constructor
 * turns one list of name and value pairs into a name-to-value dictionary and a value-to-name
 * dictionary, so either side can be found from the other.
 */
using System.Collections.Generic;
using System.Linq;

using CurveDrawerNS.Misc;

internal sealed class CurveTypeRegistry
{
    private readonly Dictionary<string, object> valuesByName;
    private readonly Dictionary<object, string> namesByValue;
    /// <summary>
    /// Ten EnvCurveType values followed by twenty-two ModifyType values, all boxed to object so
    /// both enums fit one list; boxed enums compare by type and value, so an EnvCurveType and a
    /// ModifyType member with the same number stay distinct keys.
    /// </summary>
    private IList<(string, object)> entries = new List<(string, object)>()
    {
        (ResourceLookup.GetString(-1351949415), EnvCurveType.Line),
        (ResourceLookup.GetString(-1351949435), EnvCurveType.Rectangle),
        (ResourceLookup.GetString(-1351949407), EnvCurveType.Circle),
        (ResourceLookup.GetString(-1351949489), EnvCurveType.ArcByThreePoints),
        (ResourceLookup.GetString(-1351949468), EnvCurveType.ArcByTangent),
        (ResourceLookup.GetString(-1351949565), EnvCurveType.LineFillet),
        (ResourceLookup.GetString(-1351949531), EnvCurveType.Nurb),
        (ResourceLookup.GetString(-1351949117), EnvCurveType.Ellipse),
        (ResourceLookup.GetString(-1351949086), EnvCurveType.PartialEllipse),
        (ResourceLookup.GetString(-1351949127), EnvCurveType.FromReference),
        (ResourceLookup.GetString(-1351949221), ModifyType.Offset),
        (ResourceLookup.GetString(-1351949237), ModifyType.MirrorByPicking),
        (ResourceLookup.GetString(-1351949200), ModifyType.MirrorByDrawing),
        (ResourceLookup.GetString(-1351949286), ModifyType.Move),
        (ResourceLookup.GetString(-1351949299), ModifyType.TrimExtendBoth),
        (ResourceLookup.GetString(-1351949271), ModifyType.Split),
        (ResourceLookup.GetString(-1351948840), ModifyType.Copy),
        (ResourceLookup.GetString(-1351948864), ModifyType.TrimExtend),
        (ResourceLookup.GetString(-1351948820), ModifyType.Delete),
        (ResourceLookup.GetString(-1351948909), ModifyType.FinishSketch),
        (ResourceLookup.GetString(-1351948870), ModifyType.CancelSketch),
        (ResourceLookup.GetString(-1351948895), ModifyType.Selection),
        (ResourceLookup.GetString(-1351948984), ModifyType.Paste),
        (ResourceLookup.GetString(-1351948932), ModifyType.PasteAlignedToLevels),
        (ResourceLookup.GetString(-1351949034), ModifyType.PasteToSelectedViews),
        (ResourceLookup.GetString(-1351949024), ModifyType.PasteToCurrentView),
        (ResourceLookup.GetString(-1351948596), ModifyType.PasteToSamePlace),
        (ResourceLookup.GetString(-1351948573), ModifyType.PasteToPickedLevel),
        (ResourceLookup.GetString(-1351948614), ModifyType.CutToClipboard),
        (ResourceLookup.GetString(-1351948628), ModifyType.CopyToClipboard),
        (ResourceLookup.GetString(-1351948705), ModifyType.Rotate),
        (ResourceLookup.GetString(-1351948732), ModifyType.Align)
    };

    /// <summary>
    /// The field initializer for entries has already run here, so both dictionaries see all 32
    /// pairs.
    /// </summary>
    public CurveTypeRegistry()
    {
        // ToDictionary throws on a duplicate or null key, so two entries whose resource strings
        // come out equal make construction fail.
        valuesByName = entries.ToDictionary(entry => entry.Item1, entry => entry.Item2);
        // Likewise throws if a value were listed twice; each of the 32 values appears once.
        namesByValue = entries.ToDictionary(entry => entry.Item2, entry => entry.Item1);
    }
}
