namespace DistanceBetweenPoints.Common.MultilangManagerNS;

/// <summary>
/// Keys for the localized interface strings; each name points to one caption or label.
/// </summary>
public enum MultiLangKey
{
    CaptionMeasurementBetweenTwoPoints,
    CbChain,
    LbDistance,
    LbHeight,
    LbLength,
    LbTotalDistance,
    TransactGrMeasure,
    Family,
    LineCreate,
    LineStyleCreate,
    LineStyleDelete,
    SketchDelete,
    SketchNew,
    SketchUsless,
    SystemClean,
    TypeLineCreate,
    Visibility,
}
