/// <summary>
/// Chooses an ISurfaceBuilder based on the current SurfaceSelection.
/// </summary>
internal interface IBuilderFactory
{
    ISurfaceBuilder CreateBuilder(SurfaceSelection selection);
}
