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
