namespace CurveDrawerNS.Misc;

/// <summary>
/// Used to identify which plugin is used (For further changes for "Alignment Tools")
/// </summary>

public enum Plugin
{
    Ultimate,
    AlignmentTools,
    LineScatter
}
