namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.Catalogs.RectangleCreatorCatalogNS.Interfaces;

/// <summary>
/// Picks points through the face selector.
/// </summary>
internal sealed class ViewElementSource : IPointPicker
{
    public ViewElementSource(
        IFaceSelector faceSelector)
    {
        this.faceSelector = faceSelector;
    }

	class ViewHolder
	{
	    public View View;
	}

    private readonly IFaceSelector faceSelector;
}
