/// <summary>
/// default(GraphicsKind) is DirectShape.
/// </summary>
internal enum GraphicsKind
{
    DirectShape = 0,
    TemporaryGraphic = 1,
}
