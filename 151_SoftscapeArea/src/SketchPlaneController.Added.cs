namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Linq;
using Autodesk.Revit.DB;

internal sealed partial class SketchPlaneController
{
    /// <summary>
    /// Keeps the work plane grid's overrides (ResetElementOverrides puts them back) and draws the grid
    /// see-through, so the model stays visible behind the plane being sketched on.
    /// </summary>
    public void OverrideSettingsForWorkPlane()
    {
        if (_sectionBoxElement == null || !_view.AreGraphicsOverridesAllowed())
            return;

        _emptySettings = _view.GetElementOverrides(_sectionBoxElement.Id);
        OverrideGraphicSettings overrides = _view.GetElementOverrides(_sectionBoxElement.Id);
        overrides.SetSurfaceTransparency(100);
        _view.SetElementOverrides(_sectionBoxElement.Id, overrides);
    }

    /// <summary>
    /// The height the plane would take: the bottom or top of what the view shows (the section box, or
    /// the wide extent without one).
    /// </summary>
    private double GetSectionBoxBottomZ()
    {
        return GetVisibilityPoints().Min(point => point.Z);
    }

    private double GetSectionBoxTopZ()
    {
        return GetVisibilityPoints().Max(point => point.Z);
    }

    /// <summary>
    /// Point shapes at the corners of what the view shows, so the work plane is shown over all of it
    /// (DeleteTemporaryElements removes them once the plane is set).
    /// </summary>
    private System.Collections.Generic.IList<ElementId> CreateTemporaryElements()
    {
        DirectShapeBuilder builder = new DirectShapeBuilder();
        builder.SetDocument(_document);
        return GetVisibilityPoints().Select(point => builder.CreatePointShape(Point.Create(point))).ToList();
    }
}
