/*
 * Reads and writes the point-transform data attached to a topography element. The Toposolid data
 * store is used when the version is 2024 or later and the element is a Toposolid; otherwise the
 * element is treated as a TopographySurface. Any other element, or a null one, reads as null and
 * writes as nothing.
 */
using Autodesk.Revit.DB;
using Toposolid = Autodesk.Revit.DB.Toposolid;
using TopographySurface = Autodesk.Revit.DB.Architecture.TopographySurface;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyDataAdapter : IElementParameterAccessor
{
    private readonly IToposolidDataStore toposolidDataStore;
    private readonly ISurfaceDataStore surfaceDataStore;

    public TopographyDataAdapter(IToposolidDataStore toposolidDataStore, ISurfaceDataStore surfaceDataStore)
    {
        this.toposolidDataStore = toposolidDataStore;
        this.surfaceDataStore = surfaceDataStore;
    }

    public IPointTransformer2 GetData(Element element, int? version)
    {
        if (element is null) return null;
        if (SupportsToposolid(version) && IsToposolid(element)) return ReadToposolid(element);
        var surface = element as TopographySurface;
        if (surface is not null) return ReadSurface(surface);
        else return null;
    }

    private bool IsToposolid(Element element)
    {
        return element is Toposolid;
    }

    /// <summary>
    /// Example: 2024 or 2025 gives true, while 2023 or null gives false. A Toposolid with such a
    /// version then falls through to the surface cast and reads as null.
    /// </summary>
    private bool SupportsToposolid(int? version)
    {
        if (version.HasValue)
        {
            var value = version;
            return value.GetValueOrDefault() >= 2024 & value.HasValue;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The write is skipped without notice when the data is not of the type the chosen path
    /// expects.
    /// </summary>
    public void SetData(Element element, IPointTransformer2 data, int? version)
    {
        if (element is null) return;
        if (SupportsToposolid(version) && IsToposolid(element))
        {
            ApplyToposolid(data);
        }
        else
        {
            var surface = element as TopographySurface;
            if (surface is not null) ApplySurface(surface, data);
        }
    }

    /// <summary>
    /// This path never uses the element: it only calls Apply on the data, and only when the data is
    /// a PlaneTransformer.
    /// </summary>
    private void ApplyToposolid(IPointTransformer2 data)
    {
        var transformer = data as PlaneTransformer;
        if (transformer is null) return;
        transformer.Apply();
    }

    private void ApplySurface(TopographySurface surface, IPointTransformer2 data)
    {
        var frame = data as ThreePointFrame;
        if (frame is null) return;
        // Only ThreePointFrame data reaches the surface store.
        surfaceDataStore.SetSurfaceData(surface, frame);
    }

    private IPointTransformer2 ReadSurface(TopographySurface surface)
    {
        var frame = surfaceDataStore.GetSurfaceData(surface);
        // A frame that is not valid is reported as no data.
        if (!frame.IsValid) return null;

        return frame;
    }

    private IPointTransformer2 ReadToposolid(Element element)
    {
        return toposolidDataStore.GetToposolidData(element as Toposolid);
    }
}
