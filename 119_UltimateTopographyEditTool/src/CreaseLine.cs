using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Autodesk.Revit.DB;

using RTree;

using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class CreaseLine : IEditCommand
{
    private ElementId dsShapeId;

    private IGeometryHost directShapeGenerator;

    private Line line;

    private IInterfaceManager interfaceManager;

    private Document doc;

    private Curve visibleCurve;

    private XYZ lineStartPoint2;

    private XYZ lineEndPoint2;

    private Rectangle boundingBox;

    private int? id;

    private bool isValid;

    private bool isSelected;

    private Line lineDirectionLine;

    public CreaseLine(Document doc, Line line, int id)
    {
        this.Id = id;
        this.Init(doc, line.GetEndPoint(0), line.GetEndPoint(1));
    }

    public CreaseLine(Document doc, XYZ startPoint, XYZ endPoint, int id, ElementId dsShapeId)
    {
        this.Id = id;
        this.dsShapeId = dsShapeId;
        this.Init(doc, startPoint, endPoint);
    }

    /// <summary>
    /// Reads the two end vertices of an existing crease; assumes EndPoints holds at least two
    /// vertices, otherwise indexing throws.
    /// </summary>
    public CreaseLine(Document doc, SlabShapeCrease topographyLine)
    {
        List<XYZ> endPoints = topographyLine.EndPoints.Cast<SlabShapeVertex>().Select(p => p.Position).ToList();

        // Id may stay null when neither the property nor the field lookup yields an int.
        this.Id = this.GetTopoObjectId(topographyLine);
        this.Init(doc, endPoints[0], endPoints[1]);
    }

    public Rectangle GetBoundingBox()
    {
        return this.boundingBox;
    }

    private void SetBoundingBox(Rectangle boundingBox)
    {
        this.boundingBox = boundingBox;
    }

    public Line GetSourceLine()
    {
        return this.line;
    }

    public int? Id
    {
        get
        {
            return this.id;
        }
        private set
        {
            this.id = value;
        }
    }

    public bool IsValid
    {
        get
        {
            return this.isValid;
        }
        private set
        {
            this.isValid = value;
        }
    }

    private void CreateVisibleLine()
    {
        // The 50 / 304.8 converts 50 mm to internal feet, so the displayed curve sits about 0.164
        // ft above the crease and is not hidden by the surface itself.
        this.visibleCurve = this.line.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * 50 / 304.8));
        this.interfaceManager.SetLineStyle(this.visibleCurve, InnerLineStyle.Crease);
    }

    public void Commit2()
    {
        if (!this.IsValid)
        {
            return;
        }

        // The shape is created from the raised curve, not the source line, so its geometry matches
        // what Select, Execute and Undo later replace.
        this.dsShapeId = this.directShapeGenerator.CreateShapeFromGeometryOptional(this.visibleCurve, true);
        this.RefreshDisplay();
    }

    private int? GetTopoObjectId(SlabShapeCrease topographyLine)
    {
        int? result = this.GetInternalId(topographyLine);
        if (result != null) return result;

        return this.GetUniqueId(topographyLine);
    }

    /// <summary>
    /// Reflection lookup by resolved name; a missing property gives null through the
    /// null-conditional, and a non-int value also gives null through the as cast.
    /// </summary>
    private int? GetInternalId(SlabShapeCrease topographyLine)
    {
        const BindingFlags bindings = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public;
        string propertyName = StringResolver.Lookup2(-1193619562);
        
        PropertyInfo propertyInfo = typeof(SlabShapeCrease).GetProperty(propertyName, bindings);
        object valueObject = propertyInfo?.GetValue(topographyLine);
        int? result = valueObject as int?;
        return result;
    }

    /// <summary>
    /// Fallback lookup used only when GetInternalId returns null; includes static fields in the
    /// search.
    /// </summary>
    private int? GetUniqueId(SlabShapeCrease topographyLine)
    {
        const BindingFlags bindings = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public;
        string fieldName = StringResolver.Lookup2(-1193619865);
        
        FieldInfo fieldInfo = typeof(SlabShapeCrease).GetField(fieldName, bindings);
        object valueObject = fieldInfo?.GetValue(topographyLine);
        int? result = valueObject as int?;
        return result;
    }

    public void Select()
    {
        if (!this.IsValid)
        {
            return;
        }

        this.interfaceManager.SetLineStyle(this.visibleCurve, InnerLineStyle.Highlight);
        List<GeometryObject> visibleObjects = new List<GeometryObject> { this.visibleCurve };

        this.directShapeGenerator.SetShapeForVersion(doc.GetElement(this.dsShapeId) as DirectShape, visibleObjects);
        this.isSelected = true;
    }

    public void Redo()
    {
        if (!this.IsValid)
        {
            return;
        }

        // Restores the style matching the stored selection state rather than forcing one, so redo
        // keeps a highlighted line highlighted.
        InnerLineStyle style = this.IsSelected ? InnerLineStyle.Highlight : InnerLineStyle.Crease;
        this.interfaceManager.SetLineStyle(this.visibleCurve, style);
        List<GeometryObject> visibleObjects = new List<GeometryObject> { this.visibleCurve };
        this.directShapeGenerator.SetShapeForVersion(doc.GetElement(this.dsShapeId) as DirectShape, visibleObjects);
    }

    public bool IsSelected => this.isSelected;

    public global::Controls.SelectedElementKind Type => global::Controls.SelectedElementKind.Line;

    public void Execute()
    {
        if (!this.IsValid)
        {
            return;
        }

        this.interfaceManager.SetLineStyle(this.visibleCurve, InnerLineStyle.Crease);
        List<GeometryObject> visibleObjects = new List<GeometryObject> { this.visibleCurve };

        this.directShapeGenerator.SetShapeForVersion(doc.GetElement(this.dsShapeId) as DirectShape, visibleObjects);
        this.isSelected = false;
    }

    /// <summary>
    /// Returns a height only when both ends agree within 0.00001 ft, for example 10.0 and
    /// 10.000005; any sloped line gives null.
    /// </summary>
    public double? GetFlatZ()
    {
        if (Math.Abs(this.lineEndPoint2.Z - this.lineStartPoint2.Z) < 0.00001)
        {
            return this.lineEndPoint2.Z;
        }

        return null;
    }

    public ElementId GetElementId()
    {
        return this.IsElementValid() ? this.dsShapeId : ElementId.InvalidElementId;
    }

    /// <summary>
    /// Sets the pre-highlight style without touching isSelected and without an IsValid check, so it
    /// relies on visibleCurve and dsShapeId already being set.
    /// </summary>
    public void Undo()
    {
        this.interfaceManager.SetLineStyle(this.visibleCurve, InnerLineStyle.PrehighlightCrease);
        List<GeometryObject> visibleObjects = new List<GeometryObject> { this.visibleCurve };
        this.directShapeGenerator.SetShapeForVersion(this.doc.GetElement(this.dsShapeId) as DirectShape, visibleObjects);
    }

    public Reference ElementReference
    {
        get
        {
            return !this.IsElementValid() ? null : new Reference(this.doc.GetElement(this.dsShapeId));
        }
    }

    public void Commit()
    {
    }

    private bool IsElementValid()
    {
        // Both a null id and InvalidElementId count as no shape; the element must also still exist
        // and be valid in the document.
        if (this.dsShapeId == null || this.dsShapeId.Equals(ElementId.InvalidElementId))
        {
            return false;
        }

        return this.doc.GetElement(this.dsShapeId)?.IsValidObject ?? false;
    }

    public bool HasSameEndpoints(CreaseLine line)
    {
        // Matches in either direction, so a line with its ends swapped counts as the same crease;
        // tolerance is 0.00001 ft per end.
        List<XYZ> points = Enumerable.Range(0, 2).Select(i => line.GetSourceLine().GetEndPoint(i)).ToList();
        bool isEqual = (this.lineEndPoint2.DistanceTo(points[0]) < 0.00001 && this.lineStartPoint2.DistanceTo(points[1]) < 0.00001) ||
                       (this.lineEndPoint2.DistanceTo(points[1]) < 0.00001 && this.lineStartPoint2.DistanceTo(points[0]) < 0.00001);
        return isEqual;
    }

    public bool TouchesPoint(XYZ xyz)
    {
        return (new List<XYZ> { this.lineEndPoint2, this.lineStartPoint2 }).Any(p => xyz.IsAlmostEqualTo(p));
    }

    public void SetLine(Line a)
    {
        line = a;
        // The field named lineEndPoint2 holds end point 0 and lineStartPoint2 holds end point 1;
        // HasSameEndpoints and TouchesPoint compare both orders or both points, so the swap does
        // not change their results.
        lineEndPoint2 = a.GetEndPoint(0);
        lineStartPoint2 = a.GetEndPoint(1);
        // The visible curve and bounding box are rebuilt before the shape update, so the shape
        // always receives the new geometry.
        this.CreateVisibleLine();
        this.SetBoundingBox(this.CalculateBoundingBox());
        if (this.IsValid)
        {
            List<GeometryObject> visibleObjects = new List<GeometryObject> { this.visibleCurve };
            this.directShapeGenerator.SetShapeForVersion(this.doc.GetElement(this.dsShapeId) as DirectShape, visibleObjects);
            this.RefreshDisplay();
        }

        // Reapplies the highlight, since the update above writes the curve with whatever style
        // CreateVisibleLine set.
        if (this.IsSelected)
        {
            this.Select();
        }
    }

    public void SetProjectionLine(Line lineDirectionLine)
    {
        this.lineDirectionLine = lineDirectionLine;
    }

    public double? DistanceToPoint(System.Drawing.Point point)
    {
        if (this.lineDirectionLine == null)
        {
            return null;
        }

        // Screen coordinates are placed on the XY plane at Z = 0, so the distance is measured
        // against the projection line in those same units.
        XYZ xyz = new XYZ(point.X, point.Y, 0);
        IntersectionResult projection = this.lineDirectionLine.Project(xyz);
        // Project clamps to the bound line, so a point beyond an end is measured to that end
        // point.
        return projection.XYZPoint.DistanceTo(xyz);
    }

    public Line GetProjectionLine()
    {
        return this.lineDirectionLine;
    }
}
