using ResultingSurfaceIoC.Entities.Context.ContextExtraClasses;
using ResultingSurfaceIoC.Entities.FloorNS;
using ResultingSurfaceIoC.Entities.GroupNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.PanelNS;
using ResultingSurfaceIoC.Entities.RoofNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Catalogs.CandidateCatalogNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils;

/// <summary>
/// Resolves elements for the surface options; it declares no members of its own.
/// </summary>
internal sealed class SurfaceOptions : IElementResolver
{
   
}
