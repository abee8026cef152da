namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names

/// <summary>
/// Kind of a picked sketch point (SketchRequest.GetMode) and key of the tool's extracted files
/// (EmbeddedResources, keys 0 to 3). The intersection editor names the first three EndPoint,
/// MidPoint and Unsnapped.
/// </summary>
internal enum ItemKey
{
    CategoryEndPoint,
    EndPoint = CategoryEndPoint,
    CategoryMidPoint,
    MidPoint = CategoryMidPoint,
    CategoryNearest,
    Unsnapped = CategoryNearest,
    Landscape
}
