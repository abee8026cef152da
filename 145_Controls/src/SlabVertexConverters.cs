/// <summary>
/// Static converter holder for slab vertex values.
/// </summary>
internal static class SlabVertexConverters
{
}
