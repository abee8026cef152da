internal sealed class EmptyExportConfig : IGeometryBuilder
{
}
