namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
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
