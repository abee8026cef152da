namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed partial class LineStyleSetup
{
    /// <summary>
    /// The name of the Lines subcategory that ImportGraphicStyleCategory reuses: the one it makes
    /// (with an empty name).
    /// </summary>
    private const string DimensionCategoryName = "";
}
