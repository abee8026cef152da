/// <summary>
/// Adds no members to SpiralToolBase; all of its behaviour is inherited.
/// </summary>
internal sealed class SpiralTool : SpiralToolBase
{
}
