/// <inheritdoc />
internal sealed class DefaultSurfaceTask : IEnvLineFactory
{
}
