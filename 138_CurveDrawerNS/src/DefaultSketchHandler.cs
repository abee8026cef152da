/// <inheritdoc/>
internal sealed class DefaultSketchHandler : SketchHandlerBase
{
}
