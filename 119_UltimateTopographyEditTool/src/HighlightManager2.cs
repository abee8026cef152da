/*
 * Tracks which editable topography objects are highlighted and keeps the settings store in step
 * with that set. Revit references are classified with the marker check and the contour-line check.
 * They are then resolved into IEditCommand objects by point lookup or the curve index, and merged
 * into the shared highlighted set according to a HighlightMode. Adding goes through Highlight and
 * removal through Execute, and each change is followed by pushing the common Z value and the
 * highlight color to the settings store. Initialize must run first, because it supplies the
 * document and creates the set that every other member reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceCollectorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// This class manages selection (highlighting) of pickable Revit objects.
/// </summary>
internal sealed partial class HighlightManager2 : IFaceCollector
{
    /// <summary>
    /// Resolves a point coordinate to its data marker object.
    /// </summary>
    private readonly ISegmentManager _segmentManager;
    /// <summary>
    /// Receives the shared Z value and the highlight color after each change to the set.
    /// </summary>
    private readonly ISettingsStore _settingsStore;
    /// <summary>
    /// Decides whether an element counts as a point pick.
    /// </summary>
    private readonly IMarkable _markable;
    /// <summary>
    /// Decides whether an element counts as a contour-line pick.
    /// </summary>
    private readonly IElementDataWriter _elementDataWriter;
    /// <summary>
    /// Maps a reference to its line object.
    /// </summary>
    private readonly ICurveIndex _curveIndex;

    // Pickable objects
    private System.Collections.Generic.HashSet<IEditCommand> _highlightedObjects;
    private Autodesk.Revit.DB.Document _document; // Revit document object

    public HighlightManager2(ISegmentManager settingsManager, ISettingsStore pickingManager, IMarkable dataMarkerManager, IElementDataWriter contourManager,
        ICurveIndex lineDataGeometryHandler)
    {
        _segmentManager = settingsManager;
        _settingsStore = pickingManager;
        _markable = dataMarkerManager;
        _elementDataWriter = contourManager;
        _curveIndex = lineDataGeometryHandler;
    }


    public void CreateHighlightObjects(System.Collections.Generic.IList<Autodesk.Revit.DB.Reference> references,
        HighlightMode option)
    {
        // References that match neither kind are dropped here, so the mode step only sees objects
        // that resolved.
        System.Collections.Generic.IList<IEditCommand> pickableObjects = CreatePickableObjects(references);
        CreateHighlightObjects(pickableObjects, option);
    }


    public void CreateHighlightObjects(System.Collections.Generic.IList<IEditCommand> pickableObjects,
        HighlightMode option)
    {
        // A mode outside the four cases leaves the set unchanged, but the three steps after the
        // switch still run.
        switch (option)
        {
            case HighlightMode.Invert:
                IvertHighlightObjects(pickableObjects);
                break;

            case HighlightMode.AddToHighlighted:
                AddHighlightObjects(pickableObjects);
                break;

            case HighlightMode.Unhighlight:
                UnhighlightObjects(pickableObjects);
                break;

            case HighlightMode.HighlightNew:
                HighlightNewObjects(pickableObjects);
                break;
        }

        // The Z value is computed from the set as it stands after the mode step, then the color is
        // applied, then UpdateHighlightedObjects runs.
        EnableHighlightShaown();
        HighlightObjects();
        UpdateHighlightedObjects();
    }


    private void HighlightObjects()
    {
        _settingsStore.SetHighlightColorPickObjects();
    }


    /// <summary>
    /// Creates pickable objects from selected references.
    /// </summary>
    private System.Collections.Generic.IList<IEditCommand> CreatePickableObjects(
        System.Collections.Generic.IList<Autodesk.Revit.DB.Reference> references)
    {
        // Null results from CreatePickableObject are filtered out, so the list holds only resolved
        // objects and may be empty.
        return references
            .Select(CreatePickableObject)
            .Where(p => p != null)
            .ToList();
    }


    private IEditCommand CreatePickableObject(Autodesk.Revit.DB.Reference reference)
    {
        // The marker check runs before the contour check, so an element that passes both is
        // treated as a point.
        global::Controls.SelectedElementKind pickLineType = GetPickLineType(reference);

        switch (pickLineType)
        {
            case global::Controls.SelectedElementKind.Point:
            {
                return CreatePointDataMarkerPickableObject(reference);
            }

            case global::Controls.SelectedElementKind.Line:
            {
                return CreateLineDataGeometryPickableObject(reference);
            }

            case global::Controls.SelectedElementKind.Invalid:
                return null;

            default:
                return null;
        }
    }


    private IEditCommand CreateLineDataGeometryPickableObject(Autodesk.Revit.DB.Reference reference)
    {
        return _curveIndex.GetItem(reference);
    }


    private IEditCommand CreatePointDataMarkerPickableObject(Autodesk.Revit.DB.Reference reference)
    {
        Autodesk.Revit.DB.Element element = _document.GetElement(reference);
        Autodesk.Revit.DB.GeometryElement geometryElement = element.get_Geometry(new Autodesk.Revit.DB.Options());
        // Only the first non-null geometry object is inspected. If it is not a Point, the
        // reference yields null and is later dropped.
        Autodesk.Revit.DB.Point point =
            geometryElement.FirstOrDefault(obj => obj != null) as Autodesk.Revit.DB.Point;

        if (point == null)
        {
            return null;
        }

        // The marker is looked up by the point's coordinate, not by the element.
        return _segmentManager.FindDataMarker(point.Coord);
    }


    /// <summary>
    /// Returns the <see cref="global::Controls.SelectedElementKind" /> of a reference.
    /// </summary>
    private global::Controls.SelectedElementKind GetPickLineType(Autodesk.Revit.DB.Reference reference)
    {
        Autodesk.Revit.DB.Element element = _document.GetElement(reference);

        if (_markable.IsMarked(element))
        {
            return global::Controls.SelectedElementKind.Point;
        }

        if (_elementDataWriter.IsContourLine(element))
        {
            return global::Controls.SelectedElementKind.Line;
        }

        return global::Controls.SelectedElementKind.Invalid;
    }


    /// <summary>
    /// Each object is toggled from its own IsHighlighted state rather than from set membership:
    /// highlighted ones get Execute and leave the set, the rest get Highlight and join it.
    /// </summary>
    private void IvertHighlightObjects(System.Collections.Generic.IList<IEditCommand> pickableObjects)
    {
        foreach (IEditCommand pickableObject in pickableObjects)
        {
            if (pickableObject.IsHighlighted())
            {
                DishighlightObject(pickableObject);
            }
            else
            {
                HighlightObject(pickableObject);
            }
        }
    }


    private void DishighlightObject(IEditCommand pickableObject)
    {
        pickableObject.Execute();

        if (_highlightedObjects.Contains(pickableObject))
        {
            _highlightedObjects.Remove(pickableObject);
        }
    }


    private void HighlightObject(IEditCommand pickableObject)
    {
        pickableObject.Highlight();
        // The set ignores duplicates, so highlighting an object twice still leaves a single entry.
        _highlightedObjects.Add(pickableObject);
    }


    private void AddHighlightObjects(System.Collections.Generic.IList<IEditCommand> pickableObjects)
    {
        foreach (IEditCommand pickableObject in pickableObjects)
        {
            // Objects already in the set are skipped, so Highlight is not called on them a second
            // time.
            if (!_highlightedObjects.Contains(pickableObject))
            {
                pickableObject.Highlight();
                _highlightedObjects.Add(pickableObject);
            }
        }
    }


    private void UnhighlightObjects(System.Collections.Generic.IList<IEditCommand> pickableObjects)
    {
        foreach (IEditCommand pickableObject in pickableObjects)
        {
            // Only objects already in the set are processed; Execute is not called on any others.
            if (_highlightedObjects.Contains(pickableObject))
            {
                pickableObject.Execute();
                _highlightedObjects.Remove(pickableObject);
            }
        }
    }


    private void HighlightNewObjects(System.Collections.Generic.IList<IEditCommand> pickableObjects)
    {
        // Old highlights are cleared before the set is replaced, because replacing it first would
        // lose the references needed to clear them.
        RemoveHighlightOnHighlightedObjects();
        _highlightedObjects = new System.Collections.Generic.HashSet<IEditCommand>();

        foreach (IEditCommand pickableObject in pickableObjects)
        {
            pickableObject.Highlight();
            _highlightedObjects.Add(pickableObject);
        }
    }


    public int GetHighlightedObjectsCount()
    {
        // Fails with a NullReferenceException until Initialize has created the set.
        return _highlightedObjects.Count;
    }


    public void Initialize(Autodesk.Revit.DB.Document document)
    {
        _document = document;
        // A fresh empty set per document, so objects from a previous document are dropped without
        // Execute being called on them.
        _highlightedObjects = new System.Collections.Generic.HashSet<IEditCommand>();
    }


    public void EnableHighlightShaown()
    {
        // A null result is passed on unchanged when the highlighted objects do not share one Z
        // value.
        System.Double? value = GetSelectedHighlightedTextNoteZValue();
        _settingsStore.SetNullableDouble(value);
    }


    public System.Collections.Generic.IList<IProfilePoint> GetHighlightedTextNotes()
    {
        // Returns only the highlighted objects that also implement IProfilePoint.
        return _highlightedObjects.OfType<IProfilePoint>().ToList();
    }


    public System.Collections.Generic.IList<IEditCommand> GetHighlightedObjects()
    {
        // Returns a new list, so changes the caller makes to it do not alter the tracked set.
        return _highlightedObjects.ToList();
    }


    /// <summary>
    /// Replaces the set the way HighlightNew mode does, but finishes without calling
    /// UpdateHighlightedObjects.
    /// </summary>
    public void SetHighlightedObjects(System.Collections.Generic.IList<IEditCommand> pickableObjects)
    {
        RemoveHighlightOnHighlightedObjects();
        _highlightedObjects = new System.Collections.Generic.HashSet<IEditCommand>();

        foreach (IEditCommand pickableObject in pickableObjects)
        {
            HighlightObject(pickableObject);
        }

        EnableHighlightShaown();
        HighlightObjects();
    }


    /// <summary>
    /// Gets the Z coordinate of the highlighted note points.
    /// </summary>
    private System.Double? GetSelectedHighlightedTextNoteZValue()
    {
        // If any object has no Z, the whole result becomes null.
        var zValues = _highlightedObjects.Select(p => p.Z).ToList();
        System.Boolean hasMissingValue = zValues.Any(p => p == null);

        if (hasMissingValue)
        {
            return null;
        }

        // Distinct with the comparer collapses the values it treats as equal. For example, Z
        // values of 5.0 on every object give 5.0, while 5.0 and 6.0 leave two values and give
        // null.
        System.Collections.Generic.List<System.Double> zValuesWithoutNullable =
            zValues.Select(p => p.Value)
                .Distinct(new DoubleComparer(1e-05))
                .ToList();

        // With no highlighted objects the list is empty and the method returns null.
        System.Boolean flag = !CollectionHelper.IsNullOrEmpty(zValuesWithoutNullable);

        if (flag)
        {
            if (zValuesWithoutNullable.Count == 1)
            {
                return zValuesWithoutNullable.First();
            }
            else
            {
                return null;
            }
        }

        return null;
    }


    /// <summary>
    /// Resets the state of the highlighted objects.
    /// </summary>
    private void RemoveHighlightOnHighlightedObjects()
    {
        foreach (IEditCommand obj in _highlightedObjects)
        {
            // Execute is how this class removes an object's highlight. The set itself is not
            // changed here; callers replace it afterwards.
            obj.Execute();
        }
    }
}
