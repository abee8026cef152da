/*
 * Shows a set of curves in a Revit document as one DirectShape element, creating it on first use
 * and replacing its geometry on each update. Initialize must run first, since it sets the document
 * and resets all state. Curves are read as clones from the curve collector, may be shifted to a
 * level's elevation or restyled, and then go through SetCurves. SetCurves styles them, makes sure
 * the shape exists and is registered with the collector, and rebuilds its geometry through the
 * geometry host. A shared flag records when model lines were chosen, the shape was deleted or the
 * host altered the curves, and only Initialize clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CurveLineManager : IInnerLineSetter
{
    private readonly IInterfaceManager myInterfaceManager;
    private readonly IGeometryHost myGeometryHost;
    private readonly ICurveCollector myCurveCollector;
    private readonly IToolViewController myToolViewController;
    /// <summary>
    /// Stays InvalidElementId until the first SetCurves creates the shape; Exists re-checks it
    /// against the document on every use because the element can be deleted.
    /// </summary>
    private ElementId myDirectShapeId;
    /// <summary>
    /// Set only by SetEdgesInSketchLines and replayed by RedrawElements; it stays null until
    /// SetEdgesInSketchLines is called.
    /// </summary>
    private IList<Curve> myStoredCurves;
    private Document myDoc;
    private bool myIsModelLines;
    /// <summary>
    /// Once true it stays true until Initialize; SetModelLines(true), DeleteElements and a mismatch
    /// found in UpdateShape are the only things that set it.
    /// </summary>
    private bool myIsRemovedFromTransaction;
    /// <summary>
    /// Holds the last list passed to SetCurves; CurrentCurves returns this same list object.
    /// </summary>
    private IList<Curve> myEdgesInSketchLines;

    public CurveLineManager(IInterfaceManager interfaceManager, IGeometryHost geometryHost, ICurveCollector curveCollector, IToolViewController toolViewController)
    {
        myInterfaceManager = interfaceManager;
        myGeometryHost = geometryHost;
        myCurveCollector = curveCollector;
        myToolViewController = toolViewController;
    }

    public void Initialize(Document doc)
    {
        myDoc = doc;
        myDirectShapeId = ElementId.InvalidElementId;
        myIsModelLines = false;
        myIsRemovedFromTransaction = false;
        myEdgesInSketchLines = new List<Curve>();
    }

    public bool IsModelLines => myIsModelLines;

    public bool IsRemovedFromTransaction => myIsRemovedFromTransaction;

    public IList<Curve> GetSourceCurves()
    {
        // Each collected curve is cloned, so later styling and transforming act on separate Curve
        // objects from the ones LoadCurves returned.
        return myCurveCollector.LoadCurves(myDoc).Select(curve => curve.Clone()).ToList();
    }

    public void MoveToLevel(ElementId levelId)
    {
        IList<Curve> sourceCurves = GetSourceCurves();

        if (!sourceCurves.Any())
        {
            return;
        }

        // The start point of the first curve stands for the height of every curve; for example, a
        // start Z of 3.0 with a level elevation of 10.0 gives a shift of +7.0.
        double levelZCoordinateFromSketchLines = sourceCurves.FirstOrDefault()?.GetEndPoint(0).Z ?? 0;

        Level level = myDoc.GetElement(levelId) as Level;
        // A missing element, or one that is not a Level, counts as elevation 0.
        double levelZCoordinate = level?.ProjectElevation ?? 0;

        // Heights within 0.00001 count as equal, so no transform is made and the shape is not
        // redrawn.
        if (Math.Abs(levelZCoordinateFromSketchLines - levelZCoordinate) < 0.00001)
        {
            return;
        }

        Transform transform = Transform.CreateTranslation(XYZ.BasisZ * (levelZCoordinate - levelZCoordinateFromSketchLines));

        List<Curve> transformedCurves = sourceCurves.Select(curve => curve.CreateTransformed(transform)).ToList();

        // true reapplies the sketch style to the moved curves.
        SetCurves(transformedCurves, true);
    }

    public void SetModelLines(bool isModelLines)
    {
        myIsModelLines = isModelLines;

        // Only turning model lines on sets the flag; passing false leaves it as it was.
        if (isModelLines)
        {
            myIsRemovedFromTransaction = true;
        }
    }

    public void DeleteElements()
    {
        if (!Exists())
        {
            return;
        }

        // The flag is set before the delete, so it records the removal of the tool's shape.
        myIsRemovedFromTransaction = true;

        myDoc.Delete(myDirectShapeId);

        myToolViewController.SetEnabled(false);
    }

    public void SetLineStyle(InnerLineStyle lineStyle)
    {
        IList<Curve> sourceCurves = GetSourceCurves();

        if (!sourceCurves.Any())
        {
            return;
        }

        myInterfaceManager.SetLineStyle(sourceCurves, lineStyle);

        // false keeps the style just set by the interface manager, which the sketch style would
        // otherwise overwrite.
        SetCurves(sourceCurves, false);
    }

    public IList<Curve> CurrentCurves()
    {
        return myEdgesInSketchLines;
    }

    /// <summary>
    /// The shape element must exist before UpdateShape looks it up by myDirectShapeId. An empty
    /// list clears the shape's geometry and disables the view controller.
    /// </summary>
    public void SetCurves(IList<Curve> shape, bool areLinesInvisible = true)
    {
        myEdgesInSketchLines = shape;

        if (areLinesInvisible)
        {
            ApplySketchLineStyle(shape);
        }

        if (!Exists())
        {
            myDirectShapeId = CreateDirectShape();
            myCurveCollector.StoreEntities(new List<Element>() { myDoc.GetElement(myDirectShapeId) });
        }

        UpdateShape(shape);

        myToolViewController.SetEnabled(shape.Any());
    }

    private void UpdateShape(IList<Curve> shape)
    {
        IList<GeometryObject> geometry = myGeometryHost.PrepareGeometry(shape.Cast<GeometryObject>().ToList());

        if (!myIsRemovedFromTransaction)
        {
            // The comparison runs only while the flag is false; if the host returns curves that
            // differ in count or membership, the flag is set.
            myIsRemovedFromTransaction = !AreSameCurves(shape, geometry.Cast<Curve>().ToList());
        }

        DirectShape directShape = myDoc.GetElement(myDirectShapeId) as DirectShape;

        myGeometryHost.SetShapeForVersion(directShape, geometry);
    }

    /// <summary>
    /// The counts must match and each curve of the first list must be found in the second through
    /// List.Contains. Duplicates are not paired one to one, so [a, a] and [a, b] compare equal.
    /// </summary>
    private bool AreSameCurves(IList<Curve> curves, List<Curve> otherCurves)
    {
        if (curves.Count != otherCurves.Count)
        {
            return false;
        }

        foreach (Curve curve in curves)
        {
            if (!otherCurves.Contains(curve))
            {
                return false;
            }
        }

        return true;
    }

    private bool Exists()
    {
        // A null or invalid id means no shape; otherwise the element must still resolve in the
        // document and be a valid object.
        if (myDirectShapeId != null && !myDirectShapeId.Equals(ElementId.InvalidElementId))
        {
            return myDoc.GetElement(myDirectShapeId)?.IsValidObject ?? false;
        }

        return false;
    }

    /// <summary>
    /// Stores the list without drawing it; RedrawElements draws it later.
    /// </summary>
    public void SetEdgesInSketchLines(IList<Curve> edges)
    {
        myStoredCurves = edges;
    }

    public void RedrawElements()
    {
        SetCurves(myStoredCurves, true);
    }

    private ElementId CreateDirectShape()
    {
        // The shape is created without geometry; UpdateShape fills it in.
        ElementId directShapeId = myGeometryHost.CreateDirectShapeElement(new List<GeometryObject>());

        SetShapeOption(myDoc.GetElement(directShapeId) as DirectShape, true);

        return directShapeId;
    }

    private void SetShapeOption(DirectShape directShape, bool value)
    {
        if (directShape == null)
        {
            return;
        }

        // On releases numbered below 2021 the options are left unchanged.
        if (int.Parse(directShape.Document.Application.VersionNumber) < 2021)
        {
            return;
        }

        DirectShapeOptions options = directShape.GetOptions();

        if (options == null)
        {
            return;
        }

        // Sets the non-public instance property "ShapeOptionProperty" by reflection to 1 for true
        // or 0 for false, then writes the options back. Any exception is swallowed, so creating
        // the shape still goes ahead.
        PropertyInfo property = typeof(DirectShapeOptions).GetProperty("ShapeOptionProperty", BindingFlags.Instance | BindingFlags.NonPublic);

        try
        {
            property?.SetValue(options, Convert.ToInt32(value));
            directShape?.SetOptions(options);
        }
        catch (Exception)
        {
        }
    }

    private void ApplySketchLineStyle(IList<Curve> shape)
    {
        myInterfaceManager.SetLineStyle(shape, InnerLineStyle.Sketch);
    }
}
