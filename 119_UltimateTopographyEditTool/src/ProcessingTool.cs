/*
 * Tracks faces picked on topography and toggles their selection, keeping one resolver per picked
 * face reference. HandleDocument must run first, because it sets the document and creates the
 * resolver list that every other member reads. HandleReference chooses whole-face or per-piece
 * toggling from the settings' face scope; a resolver is created the first time a reference is seen
 * and reused after that. ApplyChanges, ToCurveLoops and Release gather profile points from the
 * stored resolvers. ApplyChanges and Release write those points through the curve writer, and
 * Release also deletes those resolvers' elements that still exist.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ProcessingTool : IReferenceHandler
{
    private readonly ISourceResolver _topoFaceBinder;
    private readonly ISettingsStore _statusBinder;

    private Document _document;
    private IList<ReferenceResolver2> _topoFilterPieces;
    private LayerDensity _prevStatus;
    private readonly ICurveWriter _cursorProvider;

    public void HandleReference(Reference faceReference)
    {
        // Any face scope other than the two handled modes throws ArgumentOutOfRangeException.
        switch (ServiceContainer.GetSettings().GetFaceScope())
        {
            case UltimateTopographyEditTool.Common.EnumsNS.AddFaceMode.WholeFace:
                ToggleSelectWholeFace(faceReference);
                break;
            case UltimateTopographyEditTool.Common.EnumsNS.AddFaceMode.SpecifyMesh:
                ToggleSelectCurvesInFace(faceReference);
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }

    private void ToggleSelectCurvesInFace(Reference faceReference)
    {
        // Null when the resolver has no element for this reference, and the click is then ignored.
        var filter = FindFilterFromFaceReference(faceReference)?.FindElementForReference(faceReference);
        if (filter == null) return;
        
        // An excluded piece is restored by writing its profile points and deleting its element,
        // not by flipping its selection.
        if (filter.IsExclusion())
        {
            ToggleExcludeState(filter);
            return;
        }

        filter.ToggleSelection();
    }

    private void ToggleExcludeState(IGeometryTester filter)
    {
        IList<IProfilePoint> profilePoints = filter.ToProfilePoints();
        _cursorProvider.WriteProfilePoints(_document, profilePoints);
        ElementId oldElementId = filter.GetElementId();
        // The old element is deleted only after its points are written, and only if it still
        // exists in the document.
        if (ElementIdValidForDeletion(oldElementId))
        {
            _document.Delete(oldElementId);
        }
    }

    private bool ElementIdValidForDeletion(ElementId elementId)
    {
        // Null, InvalidElementId, an id with no element, or an element that is no longer valid all
        // give false, so deletion is tried only on live elements.
        if (elementId == null) return false;
        if (elementId.Equals(ElementId.InvalidElementId)) return false;

        return _document.GetElement(elementId)?.IsValidObject == true;
    }

    private void ToggleSelectWholeFace(Reference reference)
    {
        var filter = FindFilterFromFaceReference(reference)?.FindSetForReference(reference);
        if (filter == null) return;

        if (filter.AllValid())
        {
            filter.SyncAndDeleteInvalid();
            return;
        }

        filter.ProcessAll();
    }

    /// <summary>
    /// Lookup-or-create: a reference seen before returns its stored resolver, so a second click on
    /// the same face reuses the state from the first.
    /// </summary>
    private ReferenceResolver2 FindFilterFromFaceReference(Reference reference)
        => GetTopoFilterPieceByFace(reference) ?? CreateAndAddTopoFilterPiece(reference);

    private ReferenceResolver2 CreateAndAddTopoFilterPiece(Reference reference)
    {
        var result = _topoFaceBinder.ResolveSource(_document, reference);
        _topoFilterPieces.Add(result);

        return result;
    }


    /// <summary>
    /// Matches by Equals on the stored reference; the first match wins.
    /// </summary>
    private ReferenceResolver2 GetTopoFilterPieceByFace(Reference reference)
        => _topoFilterPieces.FirstOrDefault(f => Equals(f.Reference, reference));

    public void HandleDocument(Document document)
    {
        _document = document;
        // Replacing the list drops every resolver kept for the previous document.
        _topoFilterPieces = new List<ReferenceResolver2>();
    }

    public void ApplyChanges()
    {
        if (QualifyForReset() == false) return;

        List<IProfilePoint> profilePoints = _topoFilterPieces
                                     .SelectMany(filter => filter.ToCurveLoops())
                                     .ToList();

        _cursorProvider.WriteProfilePoints(_document, profilePoints);
    }

    private bool QualifyForReset()
    {
        // The first call stores the density and returns true, so the first ApplyChanges always
        // writes.
        if (_prevStatus == null)
        {
            _prevStatus = _statusBinder.GetLayerDensity();
            return true;
        }

        LayerDensity newStatus = _statusBinder.GetLayerDensity();
        // Later calls compare against the stored density, store the new one and return true only
        // on a mismatch; two calls with equal densities give false on the second.
        bool result = _prevStatus.Matches(newStatus);
        _prevStatus = newStatus;
        
        return result == false;
    }

    public IList<IProfilePoint> ToCurveLoops()
    {
        // Only testers flagged as selected contribute, and points come out in resolver order, then
        // set order, then tester order.
        return _topoFilterPieces
            .SelectMany(p => p.GetElementSets())
            .SelectMany(s => s.GetGeometryTesters())
            .Where(f => f.IsSelected())
            .SelectMany(f => f.ToProfilePoints())
            .Select(point => point)
            .ToList();
    }

    public void Release()
    {
        List<IProfilePoint> profilePoints = _topoFilterPieces
            .SelectMany(p => p.GetTargetProfilePoints())
            .ToList();
        // The target points are written even when no element turns out to be deletable.
        _cursorProvider.WriteProfilePoints(_document, profilePoints);

        List<ElementId> elementIds = _topoFilterPieces
            .SelectMany(p => p.GetElementIds())
            .Where(ElementIdValidForDeletion)
            .ToList();
        // The ids are filtered to live elements first, and the delete call is skipped when none
        // remain.
        if (!CollectionHelper.IsNullOrEmpty(elementIds))
        {
            _document.Delete(elementIds);
        }
    }

    public bool AreRedElementsEmpty()
    {
        return _topoFilterPieces.Any(p => p.HasExclusionMarks());
    }
}
