using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Extensions;

/// <summary>
/// This is shared static preview state. The shapes stay null until something assigns them.
/// </summary>
internal static class PreviewShapes
{
    public static DirectShape FirstPreview;
    public static DirectShape SecondPreview;
    private static int _transparency = 80;
    public static bool IsPreviewing = false;

    /// <summary>
    /// Redraws the preview of the alignment's cross-section geometry: the old preview shapes are
    /// deleted and, while previewing, the geometry is rebuilt and shown again (the reference surface
    /// in the first shape, drawn with the transparency, and the side edges in the second).
    /// </summary>
    public static void Update(Document doc, EnvAlignment alignment, bool needShowMessages)
    {
        if (doc == null)
            return;
        Transaction transaction = new Transaction(doc);
        if (!doc.IsModifiable)
            transaction.Start("Preview");

        RemoveAlignmentElement(doc, alignment, needShowMessages);
        if (IsPreviewing && alignment?.Structure != null)
        {
            alignment.RebuildCrossSectionGeometry(needShowMessages);
            FirstPreview = CreatePreview(doc, alignment.ReferenceSurfaceGeometry.Where(x => x != null).ToList());
            SecondPreview = CreatePreview(doc, alignment.SideEdges.Where(x => x != null).Cast<GeometryObject>().ToList());
            if (FirstPreview != null)
            {
                OverrideGraphicSettings overrideGraphicSettings = new OverrideGraphicSettings();
                overrideGraphicSettings.SetSurfaceTransparency(_transparency);
                new UIDocument(doc).SetOverrideGraphicsOnOpenedViews(FirstPreview, overrideGraphicSettings);
            }
        }

        if (transaction.HasStarted())
            transaction.Commit();
    }

    /// <summary>
    /// Deletes the preview shapes of the alignment from the document.
    /// </summary>
    public static void RemoveAlignmentElement(Document doc, EnvAlignment alignment, bool needShowMessages)
    {
        foreach (DirectShape shape in new[] { FirstPreview, SecondPreview })
        {
            if (shape?.IsValidObject == true)
                doc.Delete(shape.Id);
        }
        FirstPreview = null;
        SecondPreview = null;
    }

    private static DirectShape CreatePreview(Document doc, List<GeometryObject> geometry)
    {
        if (!geometry.Any())
            return null;
        DirectShape shape = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
        shape.SetShape(geometry);
        return shape;
    }
}
