namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed partial class DependencyContainer
{
    /// <summary>
    /// The surface aligner that moves placed elements onto the hosts seen in the active view.
    /// </summary>
    public static IElementOffsetter GetSurfaceAlignHandler() => FindMyHostSingletonProvider.Value.MagicProvider<IElementOffsetter>();
}
