namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using ResultingSurfaceIoC.Entities.PanelNS;
using ResultingSurfaceIoC.Entities.ProjectElementNS;

/// <summary>
/// Context store keyed to per-type level results; all behaviour comes from the base class.
/// </summary>
internal sealed class ItemCollector : ContextStoreBase<TypeLevelResult>, IContextStore
{
	
}
