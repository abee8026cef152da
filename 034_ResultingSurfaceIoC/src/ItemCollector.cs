using ResultingSurfaceIoC.Entities.PanelNS;
using ResultingSurfaceIoC.Entities.ProjectElementNS;

/// <summary>
/// Context store keyed to per-type level results; all behaviour comes from the base class.
/// </summary>
internal sealed class ItemCollector : ContextStoreBase<TypeLevelResult>, IContextStore
{
	
}
