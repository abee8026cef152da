/*
 * Face geometry for a top surface. Each instance takes the next id from SequenceIds and starts
 * with SetState(false). At construction it stores the document, the reference's floor face and the
 * geometry collected for that reference.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;

internal sealed partial class TopGeometryManager : FaceGeometry
{
    private readonly ElementReference _reference;
    private bool _isCollected;
    private IList<GeometryObject> _geometryObjects;
    private Document _document;
    private ElementId _topElementId;
    private FloorFace _selectedFace;
    private readonly int _id;

    internal TopGeometryManager(Document document, ElementReference reference)
    {
        _id = SequenceIds.Next();
        _reference = reference;
        SetState(false);
        _document = document;
        _selectedFace = reference.GetFloorFace();
        _geometryObjects = CollectGeometry(reference);
    }
}
