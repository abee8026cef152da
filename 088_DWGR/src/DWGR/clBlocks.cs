/*
 * Holds one block instance read from an imported DWG and turns it into Revit elements.
 * SetBoundingBox must run first: it builds the four top edges of the block's box in iBoundingBox,
 * but only if every edge passes the tolerance check. DrawBoundingBox uses those edges as detail
 * curves in plan-type views, or a DirectShape solid in a View3D, and records the created ids so
 * EraseBlock can delete them later. CreateInstance places the family symbol named by FamilyId,
 * then rotates it and copies attribute values into shared parameters; SetElementIn3DView then sets
 * bUse from whether that instance still exists.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace DWGR
{


    public partial class clBlocks
    {

        public string Name;
        /// <summary>
        /// Insertion point, used by CreateInstance unless settings ask to place by Center.
        /// </summary>
        public XYZ Origin;
        public XYZ Center;
        /// <summary>
        /// Passed straight to RotateElement about a vertical axis, so it is read in radians.
        /// </summary>
        public double Rotation;
        public string UniqID;
        /// <summary>
        /// Four closed edges at the box's top Z, appended by SetBoundingBox; repeated calls append
        /// more and never clear the list.
        /// </summary>
        public List<iCurve> iBoundingBox;
        /// <summary>
        /// The Block instance bounding box in the BoundingBoxXYZ format.
        /// </summary>
        public BoundingBoxXYZ BoundingBox;
        /// <summary>
        /// Id under which the block instance bounding box is stored 
        /// as a Direct Shape element in the Revit Project 
        /// </summary>
        public ElementId DirectShapeId;
        /// <summary>
        /// Ids of the detail curves DrawBoundingBox creates, so EraseBlock can delete them.
        /// </summary>
        public List<ElementId> lineIds;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _acadHandle;
        /// <summary>
        /// Its transform scale decides which transform CreateInstance measures its extra rotation
        /// from.
        /// </summary>
        public ImportInstance DwgImport;
        public Autodesk.Revit.DB.ElementId InstanceId;
        /// <summary>
        /// Static, so every block shares the last style DrawBoundingBox assigned.
        /// </summary>
        public static GraphicsStyle LineGraphicsStyle;
        public bool bUse;

        /// <summary>
        /// Declared as object but only ever given bool values: true at construction, false when
        /// SetBoundingBox rejects an edge.
        /// </summary>
        public object isTolerance;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _pathToFamSymFile;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ElementId _familyId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Autodesk.Revit.DB.Color _shapeColor;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _imagePath;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<clAcadAttribute> _acadAttributes;

        public clBlocks()
        {
            iBoundingBox = new List<iCurve>();
            lineIds = new List<ElementId>();
            bUse = true;
            isTolerance = true;
        }

        public string AcadHandle
        {
            get
            {
                return _acadHandle;
            }
            set
            {
                _acadHandle = value;
            }
        }

        public string PathToFamSymFile
        {
            get
            {
                return _pathToFamSymFile;
            }
            set
            {
                _pathToFamSymFile = value;
            }
        }

        public ElementId FamilyId
        {
            get
            {
                return _familyId;
            }
            set
            {
                _familyId = value;
            }
        }

        public Autodesk.Revit.DB.Color ShapeColor
        {
            get
            {
                return _shapeColor;
            }
            set
            {
                _shapeColor = value;
            }
        }

        public string ImagePath
        {
            get
            {
                return _imagePath;
            }
            set
            {
                _imagePath = value;
            }
        }

        public List<clAcadAttribute> AcadAttributes
        {
            get
            {
                return _acadAttributes;
            }
            set
            {
                _acadAttributes = value;
            }
        }

        /// <summary>
        /// Returns true only if each key/value pair matches at least one attribute by both name and
        /// value, ignoring case; an empty dictionary returns true. AcadAttributes must be set
        /// first. Example: {"TYPE":"a"} matches an attribute with Name "type" and Value "A".
        /// </summary>
        public bool IsBlockType(Dictionary<string, string> paramValues)
        {
            Dictionary<string, string>.Enumerator enumerator = new Dictionary<string, string>.Enumerator();
            try
            {
                enumerator = paramValues.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    
                    string current = enumerator.Current.Key;
                    string value = enumerator.Current.Value;
                    if (AcadAttributes.Where<clAcadAttribute>((clAcadAttribute Attr) => {
                        // Non-short-circuit &, so both comparisons run for each attribute.
                        return Operators.CompareString(Attr.Name, current, true) == 0 & Operators.CompareString(Attr.Value, value, true) == 0;
                    }).Count<clAcadAttribute>() == 0)
                    {
                        // One unmatched pair is enough to reject the block, so the loop stops
                        // here.
                        return false;
                    }
                }
                return true;
            }
            finally
            {
                enumerator.Dispose();
            }

        }

        /// <summary>
        /// bUse becomes true only when a FamilyInstance in the document has the same id as
        /// InstanceId, which CreateInstance sets to the placed family instance.
        /// </summary>
        public void SetElementIn3DView(Document doc)
        {
            // Scans every FamilyInstance in the document for one whose id equals InstanceId; if
            // none is found, bUse becomes false.
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
            if (CollectionHelper.IsNotNullOrEmptyList(filteredElementCollector.OfClass(typeof(FamilyInstance)).ToList<Element>().Where<Element>((Autodesk.Revit.DB.Element elem) =>
            {
                bool flag = elem.Id == InstanceId;
                return flag;
            }).ToList()))
            {
                bUse = true;
            }
            else
            {
                bUse = false;
            }
        }


        public void SetBoundingBox(Document doc, BoundingBoxXYZ BBxyz)
        {
            // Only Max.Z is kept, so all four corners lie in the box's top plane.
            double[] item = new double[] { BBxyz.Max.X, BBxyz.Min.X, BBxyz.Max.Y, BBxyz.Min.Y, BBxyz.Max.Z };
            // Corners run min-min, max-min, max-max, min-max in X/Y, so consecutive pairs and the
            // last-to-first pair trace the rectangle.
            XYZ xYZ = new XYZ(item[1], item[3], item[4]);
            XYZ xYZ1 = new XYZ(item[0], item[3], item[4]);
            XYZ xYZ2 = new XYZ(item[0], item[2], item[4]);
            XYZ xYZ3 = new XYZ(item[1], item[2], item[4]);
            // All four edges are checked before any curve is added, so iBoundingBox gets either
            // all four edges or none.
            if (!ToleranceChecker.isTolerance(doc, xYZ, xYZ1))
            {
                isTolerance = false;
                return;
            }
            if (!ToleranceChecker.isTolerance(doc, xYZ1, xYZ2))
            {
                isTolerance = false;
                return;
            }
            if (!ToleranceChecker.isTolerance(doc, xYZ2, xYZ3))
            {
                isTolerance = false;
                return;
            }
            if (!ToleranceChecker.isTolerance(doc, xYZ3, xYZ))
            {
                isTolerance = false;
                return;

            }
            else
            {
                iBoundingBox.Add(new iCurve(xYZ, xYZ1, (Autodesk.Revit.DB.Document)null, 0.0001));
                iBoundingBox.Add(new iCurve(xYZ1, xYZ2, (Autodesk.Revit.DB.Document)null, 0.0001));
                iBoundingBox.Add(new iCurve(xYZ2, xYZ3, (Autodesk.Revit.DB.Document)null, 0.0001));
                iBoundingBox.Add(new iCurve(xYZ3, xYZ, (Autodesk.Revit.DB.Document)null, 0.0001));
            }
        }



        /// <summary>
        /// Deletes the DirectShape first, then every recorded line id; null ids and ids whose
        /// element is gone are skipped. lineIds is not cleared afterwards.
        /// </summary>
        public void EraseBlock(Document doc)
        {
            int num;
            this.DeleteElement(doc, this.DirectShapeId);
            // With an empty list this is -1, so the loop body never runs.
            int count = checked(this.lineIds.Count - 1);
            num = 0;
            while (num <= count)
            {
                this.DeleteElement(doc, this.lineIds[num]);
                checked { ++num; }
            }
        }

        private void DeleteElement(Document doc, ElementId eID)
        {

            if (Microsoft.VisualBasic.Information.IsNothing(eID))
            {
                return;
            }
            Element element = doc.GetElement(eID);
            if (!Microsoft.VisualBasic.Information.IsNothing(element))
            {
                doc.Delete(element.Id);
            }
        }

        /// <summary>
        /// Needs BoundingBox set and iBoundingBox filled by SetBoundingBox; with an empty
        /// iBoundingBox a non-3D view gets nothing drawn.
        /// </summary>
        public void DrawBoundingBox(Document doc, string version, View View)
        {
            ElementId e;
            DetailCurve detailCurve;
            // Blue is used when no colour was assigned.
            if (this.ShapeColor == null)
            {
                this.ShapeColor = new Autodesk.Revit.DB.Color(0, 0, 255);
            }
            if (View.GetType() != typeof(View3D))
            {
                // The line pattern is found or created once, then reused for every edge.
                e = GetOrCreateLinePattern(doc).Id;
                int count;
                int num;
                count = checked(iBoundingBox.Count - 1);
                num = 0;
                while (num <= count)
                {
                    // Each edge is moved from the box's local coordinates by BoundingBox.Transform
                    // and drawn in doc.ActiveView, not in the View argument.
                    detailCurve = doc.Create.NewDetailCurve(doc.ActiveView, this.iBoundingBox[num].C.CreateTransformed(this.BoundingBox.Transform));
                    lineIds.Add(detailCurve.Id);
                    LineGraphicsStyle = RevitHelpers.GetOrCreateSubcategoryStyle(doc, this.ShapeColor, StringDecoder.ce(-177201886), e);
                    detailCurve.LineStyle = LineGraphicsStyle;
                    LineGraphicsStyle.GraphicsStyleCategory.SetLinePatternId(e, GraphicsStyleType.Projection);
                    // Unhides the Lines category so the new detail curves are visible.
                    doc.ActiveView.SetCategoryHidden(new ElementId(BuiltInCategory.OST_Lines), false);
                    checked { ++num; }
                }
            }
            else
            {
                // The static colour must be set before CreateSolidFromBB, which reads it from
                // clDirectShape.
                clDirectShape.ShapeColor = this.ShapeColor;
                DirectShape directShape = (DirectShape)clDirectShape.CreateSolidFromBB(doc, this.BoundingBox, version);
                this.DirectShapeId = directShape.Id;
                this.ShowDirectShapes(doc);
            }
        }

        /// <summary>
        /// Exits silently if FamilyId matches no FamilySymbol, because list[0] throws on an empty
        /// list and the catch returns. The checked block makes integer overflow throw.
        /// </summary>
        public void CreateInstance(Document doc, clSettings settings, int revitVersion, List<clAcadAttribute> acadAttributes = null)
        {
            Exception exception;
            checked
            {
                FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
                filteredElementCollector.OfClass(typeof(FamilySymbol));
                FamilySymbol familySymbol;
                List<Autodesk.Revit.DB.Element> list;
                try
                {
                    list = filteredElementCollector.ToList<Element>().Where<Element>((Autodesk.Revit.DB.Element elem) =>
                    {
                        bool flag = elem.Id == this.FamilyId;
                        return flag;
                    }).ToList();
                    familySymbol = (FamilySymbol)list[0];
                }
                catch (Exception exception1)
                {
                    ProjectData.SetProjectError(exception1);
                    exception = exception1;
                    exception.ToString();
                    ProjectData.ClearProjectError();
                    return;
                }

                // An inactive symbol is activated before any instance is placed from it.
                if (!familySymbol.IsActive)
                {
                    familySymbol.Activate();
                }
                XYZ origin = (!settings.isLocateByBlockCener) ? this.Origin : this.Center;
                FamilyInstance familyInstance;
                // A LevelId of -1 means no level; the instance is then placed at the raw point
                // with no level host.
                if (settings.LevelId.IntegerValue != -1)
                {
                    Level level = (Level)doc.GetElement(settings.LevelId);
                    // Unless Z is kept as an offset, Z is set to 0 so the instance sits on the
                    // level.
                    if (!settings.isZForOffset)
                    {
                        origin = RevitHelpers.WithZ(origin, 0);
                    }
                    familyInstance = doc.Create.NewFamilyInstance(origin, familySymbol, level, StructuralType.UnknownFraming);
                }
                else
                {
                    FamilySymbol familySymbol1 = familySymbol;
                    familyInstance = doc.Create.NewFamilyInstance(origin, familySymbol1, StructuralType.UnknownFraming);
                }

                if (familyInstance != null)
                {
                    this.InstanceId = familyInstance.Id;
                }
                if (settings.isRotate)
                {
                    // Unit vertical axis through the insertion point, shared by both rotations.
                    Line line = Line.CreateBound(origin, origin + new XYZ(0, 0, 1));
                    Autodesk.Revit.DB.ElementTransformUtils.RotateElement(doc, familyInstance.Id, line, this.Rotation);
                    Transform transform = this.DwgImport.GetTransform();
                    double scale = transform.Scale;
                    // At scale 1 the extra angle comes from the block's own transform; otherwise
                    // it comes from the import transform.
                    if (scale == 1)
                    {
                        // The angle is between BasisX and BasisX mapped once more by the
                        // transform, measured in the plane normal to BasisZ. Example: a transform
                        // rotating 30° about Z gives BasisX at 30°, its image at 60°, so the extra
                        // rotation is 30°.
                        XYZ xYZ2 = this.BoundingBox.Transform.OfVector(this.BoundingBox.Transform.BasisX.Normalize());
                        double angle = this.BoundingBox.Transform.BasisX.AngleOnPlaneTo(xYZ2, this.BoundingBox.Transform.BasisZ.Normalize());
                        Autodesk.Revit.DB.ElementTransformUtils.RotateElement(doc, familyInstance.Id, line, angle);
                    }
                    else
                    {
                        XYZ xYZ3 = transform.OfVector(transform.BasisX.Normalize());
                        double num = transform.BasisX.AngleOnPlaneTo(xYZ3, transform.BasisZ.Normalize());
                        Autodesk.Revit.DB.ElementTransformUtils.RotateElement(doc, familyInstance.Id, line, num);
                    }
                }
                // Each attribute is written to the shared parameter named by its RevitName; a null
                // or empty list skips this step.
                if (acadAttributes != null && acadAttributes.Count > 0)
                {
                    List<clAcadAttribute>.Enumerator enumerator = new List<clAcadAttribute>.Enumerator();
                    try
                    {
                        enumerator = acadAttributes.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            clAcadAttribute clAcadAttribute = enumerator.Current;
                            clParameterManager.SetSharedParameter(familyInstance, clAcadAttribute.RevitName, clAcadAttribute.Value, clAcadAttribute.Type);
                        }
                    }
                    finally
                    {
                        enumerator.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first pattern whose name matches, ignoring case. If there is none, it
        /// creates one with that name.
        /// </summary>
        private LinePatternElement GetOrCreateLinePattern(Document doc)
        {
            LinePatternElement linePatternElement;
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
            filteredElementCollector.OfClass(typeof(LinePatternElement));
             
            IEnumerable<LinePatternElement> linePatternElements = (
                from LinePatternElement nq in filteredElementCollector
                where Operators.CompareString(nq.GetLinePattern().Name, StringDecoder.ce(-177201831), true) == 0
                select nq);
            if (linePatternElements.Any<LinePatternElement>())
            {
                linePatternElement = linePatternElements.ElementAtOrDefault<LinePatternElement>(0);
            }
            else
            {
                LinePattern linePattern = new LinePattern(StringDecoder.ce(-177201831));
                // Segment lengths are in feet, Revit's internal unit: 1/48 ft is a 1/4 inch dash,
                // 5/192 ft is a 5/16 inch space, and 5/96 ft is a 5/8 inch dash.
                linePattern.SetSegments(new List<LinePatternSegment>()
                {
                    new LinePatternSegment(LinePatternSegmentType.Dash, 0.020833333333333332),
                    new LinePatternSegment(LinePatternSegmentType.Space, 0.026041666666666668),
                    new LinePatternSegment(LinePatternSegmentType.Dash, 0.052083333333333336),
                    new LinePatternSegment(LinePatternSegmentType.Space, 0.026041666666666668)
                });
                LinePatternElement linePatternElement1 = LinePatternElement.Create(doc, linePattern);
                linePatternElement = linePatternElement1;
            }
            return linePatternElement;
        }

        /// <summary>
        /// Makes the new DirectShape visible in the active view. Nothing changes while a temporary
        /// hide/isolate is active.
        /// </summary>
        private void ShowDirectShapes(Document doc)
        {
            View activeView = doc.ActiveView;
            if (activeView.IsInTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate))
            {
                return;
            }
            // The view template is removed so that the view's own category visibility can be
            // changed.
            activeView.ViewTemplateId = ElementId.InvalidElementId;
            // If Generic Model is already visible, nothing more is done.
            if (!activeView.GetCategoryHidden(new ElementId(BuiltInCategory.OST_GenericModel)))
            {
                return;
            }
            activeView.SetCategoryHidden(new ElementId(BuiltInCategory.OST_GenericModel), false);
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc, activeView.Id);
            // After the category is unhidden, the Generic Model elements that the view-filtered
            // collector returns are hidden one by one.
            activeView.HideElements(filteredElementCollector.OfCategory(BuiltInCategory.OST_GenericModel).ToElementIds());
        }
    }
}
