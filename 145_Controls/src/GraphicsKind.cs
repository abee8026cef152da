namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// default(GraphicsKind) is DirectShape.
/// </summary>
internal enum GraphicsKind
{
    DirectShape = 0,
    TemporaryGraphic = 1,
}
