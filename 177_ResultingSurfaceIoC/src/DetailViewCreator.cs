/*
 * Creates a flat-coloured detail section view centred on a given height, then hands it to the
 * injected colorizer. CreateView first stores the document in a field, and the box and view-type
 * helpers read that field afterwards. The box has a fixed size; only its height follows z.
 */
using System.Linq;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class DetailViewCreator : IViewFactory
{
    private readonly IViewColorizer _viewColorizer;
    private Document _doc;
    public DetailViewCreator(IViewColorizer viewColorizer)
    {
        _viewColorizer = viewColorizer;
    }
    public View CreateView(Document doc, double z)
    {
        SetDoc(doc);
        var boundingBoxXYZ = CreateBoundingBoxXYZ(z);
        // Takes the first view family type whose family is Detail. If there is none, the id is
        // null and goes to CreateDetail as null.
        var viewFamilyId = GetFamilyViewId();
        var newSection = ViewSection.CreateDetail(_doc, viewFamilyId, boundingBoxXYZ);
        // The null-conditional calls skip a parameter the view does not have. Setting 0 turns off
        // the visible crop region and the annotation crop.
        newSection.get_Parameter(BuiltInParameter.VIEWER_CROP_REGION_VISIBLE)?.Set(0);
        newSection.get_Parameter(BuiltInParameter.VIEWER_ANNOTATION_CROP_ACTIVE)?.Set(0);
        newSection.DisplayStyle = DisplayStyle.FlatColors;
        _viewColorizer.Refresh(newSection);
        // Regenerates after the colorizer has run, so the document is updated before the view is
        // returned.
        _doc.Regenerate();
        return newSection;
    }

    private void SetDoc(Document doc)
    {
        _doc = doc;
    }

    /// <summary>
    /// Builds a 20-unit cube centred on (0, 0, offsetVertical). For offsetVertical 5 the corners
    /// are (-10, -10, -5) and (10, 10, 15).
    /// </summary>
    private BoundingBoxXYZ CreateBoundingBoxXYZ(double offsetVertical)
    {
        double horiz = 10.0;
        double maxLeft = -horiz;
        double maxVertical = offsetVertical - horiz;
        var min = new XYZ(maxLeft, maxLeft, maxVertical);

        double maxRight = horiz;
        double minChande = offsetVertical + horiz;
        var max = new XYZ(maxRight, maxRight, minChande);
        return new BoundingBoxXYZ{Min = min, Max = max};

    }

    private ElementId GetFamilyViewId()
    {
        var viewFamilyInProject = new FilteredElementCollector(_doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>();
        return viewFamilyInProject.FirstOrDefault(vf => vf.ViewFamily == ViewFamily.Detail)?.Id;
    }
}
