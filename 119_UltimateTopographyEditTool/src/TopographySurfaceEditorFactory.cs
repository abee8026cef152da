/*
 * Builds editor objects for topography surfaces, either from an existing element id or from a new
 * point set. CreateFromElementId looks up the surface and, depending on whether the surface data
 * store holds valid data for it, feeds either deduplicated split points or plain points into a
 * TopographyMeshEditor. CreateFromPoints creates a new surface in the document and passes its id
 * to CreateEditorForElement, which wraps the surface in a TopographySurfaceModel. The three
 * injected services are read-only and shared by every call.
 */
#region

using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

#endregion

/// <inheritdoc />
/// <summary>
///     Используется для создания новых моделек рельефа из массива точек
/// </summary>
internal sealed class TopographySurfaceEditorFactory : TopographyCreatorBase, ITopographyFactory
{
    /// <summary>
    /// Source of surface points: split points for the point-edit path, plain points for the indexed
    /// path.
    /// </summary>
    private readonly IElementPointProvider pointRelationHolder;
    private readonly ISurfaceDataStore surfaceDataStore;
    private readonly IRTreeXYZComparer xyzComparer;

    public TopographySurfaceEditorFactory(IElementPointProvider pointRelationHolder, ISurfaceDataStore surfaceDataStore, IRTreeXYZComparer xyzComparer)
    {
        this.pointRelationHolder = pointRelationHolder;
        this.surfaceDataStore = surfaceDataStore;
        this.xyzComparer = xyzComparer;
    }

    private ITopographyElement GetholderFromTopography(TopographySurface selectedTopography)
    {
        // Missing data counts as invalid here: the null-conditional yields null, and ?? false
        // turns that into the point-edit branch.
        if (!(surfaceDataStore.GetSurfaceData(selectedTopography)?.IsValid ?? false))
        {
            return GetholderFromTopographyPointEdit(selectedTopography);
        }

        return GetholderFromTopographyWithIndexes(selectedTopography);
    }

    private ITopographyElement GetholderFromTopographyPointEdit(TopographySurface selectedTopography)
    {
        IList<XYZ> innerPoints = pointRelationHolder.GetSplitPoints(selectedTopography);
        // Points closer than 1e-05 are merged, so duplicate vertices produced by splitting do not
        // reach the editor.
        IList<XYZ> distinctXyzs = xyzComparer.InitialiseAndDistinct(innerPoints, 1e-05, true);

        var uiDocument = new UIDocument(selectedTopography.Document);

        var topographySurfaceHolder = new TopographyMeshEditor(uiDocument, distinctXyzs, true, true, UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.TopographySurface);
        return topographySurfaceHolder;
    }

    private ITopographyElement GetholderFromTopographyWithIndexes(TopographySurface selectedTopography)
    {
        IList<XYZ> innerPoints = pointRelationHolder.GetPoints(selectedTopography);

        var uiDocument = new UIDocument(selectedTopography.Document);
        // Both editor paths pass the same flags and element type; only the point list differs.
        var topographySurfaceHolder = new TopographyMeshEditor(uiDocument, innerPoints, true, true, UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.TopographySurface);
        return topographySurfaceHolder;
    }

    public ITopographyElement CreateFromElementId(Document doc, ElementId topographyId)
    {
        // The as-cast yields null for an id that does not resolve to a topography surface, so the
        // caller receives null rather than an exception.
        var topography = doc.GetElement(topographyId) as TopographySurface;
        if (topography == null)
        {
            return null;
        }

        return GetholderFromTopography(topography);
    }

    public ITopographyElement CreateFromPoints(Document doc, IList<XYZ> pointsCollection)
    {
        TopographySurface result = CreatePureFromPoints(doc, pointsCollection);
        // A failed creation throws in CreatePureFromPoints, so the error reaches the caller.
        return CreateEditorForElement(doc, result?.Id ?? ElementId.InvalidElementId);
    }

    private TopographySurface CreatePureFromPoints(Document doc, IList<XYZ> points)
    {
        try
        {
            return TopographySurface.Create(doc, points);
        }
        catch
        {
            throw;
        }
    }

    public ITopographyElement CreateEditorForElement(Document doc, ElementId poverhnostId)
    {
        TopographySurface topographySurfaceHolder = GetTemporaryTopography(doc, poverhnostId);
        // A surface whose points are not editable is recreated from its own points. An editable
        // surface, or a null lookup (the null-conditional makes the comparison false), goes to the
        // else branch unchanged.
        if (!topographySurfaceHolder?.ArePointsEditable == true)
        {
            var newTopography = TopographySurface.Create(doc, topographySurfaceHolder.GetPoints());
            return new TopographySurfaceModel(doc, newTopography);
        }
        else
        {
            return new TopographySurfaceModel(doc, topographySurfaceHolder);
        }
    }

    private TopographySurface GetTemporaryTopography(Document doc, ElementId poverhnostId)
    {
       // InvalidElementId maps straight to null without a document lookup.
       return poverhnostId.Equals(ElementId.InvalidElementId) ? null : doc.GetElement(poverhnostId) as TopographySurface;
    }
}
