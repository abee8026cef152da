/*
 * Holds the state collected while a curb ramp is placed: the picked references, the ramp points
 * and direction vectors, the host and optional target elements, and the host's elevation. Most
 * geometry arrives in one batch from a TempDataFromSelection through UpdateDataFromTemp, and
 * IsDataValid then checks it. The host element is stored as an id string and parsed back into an
 * ElementId by every method that needs the element, so PickedHostElement must be set before those
 * methods run. SelectionManagerInit must run before UpdateHighlightedLoop, and
 * DirectShapeSolidData must be set before UpdateDirectShapeSolidData, because both fields start as
 * null.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurbRampCreator.Common;
using CurbRampCreator.Main.Selection;
using CurbRampCreator.Main.Selection.Highlight;
using System.Collections.Generic;
using System.Linq;

namespace CurbRampCreator.Entities
{
    public class DataFromSelection
    {
        /// <summary>
        /// Set only through the properties; UpdateDataFromTemp does not touch these two references.
        /// </summary>
        private Reference first;
        private Reference second;
        private bool isFirstLeft;
        /// <summary>
        /// IsDataValid expects 2 points in auto mode and 4 otherwise; UpdateDataFromTemp replaces
        /// this list with the temp object's own list rather than copying its items.
        /// </summary>
        private List<XYZ> points;
        private double firstParameter;
        private double secondParameter;
        private int firstCurveIndex;
        private int secondCurveIndex;
        private XYZ edgeVector;
        private XYZ toCenterVector;
        private XYZ firstRampRunningTangent;
        private XYZ firstRampRunningVector;
        private XYZ secondRampRunningTangent;
        private XYZ secondRampRunningVector;
        private Curve pickedEdge;
        private HighlightedLoop highlightedLoop;
        /// <summary>
        /// Element id kept as a decimal string and re-parsed with int.Parse in several methods;
        /// null means no host has been picked, which IsDataValid rejects.
        /// </summary>
        private string pickedHostElement;
        /// <summary>
        /// Filled only by GetSolidForTarget; the constructor leaves it at the language default of
        /// null.
        /// </summary>
        private string pickedTargetElement;
        private Solid pickedHostSolid;
        private Solid pickedTargetSolid;
        /// <summary>
        /// The three elevation fields are filled by InitData and stay 0.0 when the host is neither
        /// a floor nor a roof.
        /// </summary>
        private double levelElevation;
        private double offsetFromLevel;
        private double hostObjectElevation;
        /// <summary>
        /// Exposed as DirectShapeSolidData; it must be non-null before UpdateDirectShapeSolidData
        /// is called.
        /// </summary>
        private EnvRampSolid envRampSolid;
        private DirectShape directShapeEntity;
        /// <summary>
        /// Null until SelectionManagerInit runs, so UpdateHighlightedLoop cannot be called before
        /// it.
        /// </summary>
        private SelectionManager selectionManager;

        /// <summary>
        /// Apart from the new empty point list and isFirstLeft = true, these assignments match the
        /// fields' default values.
        /// </summary>
        public DataFromSelection()
        {
            first = null;
            second = null;
            isFirstLeft = true;
            points = new List<XYZ>();
            firstParameter = 0.0;
            secondParameter = 0.0;
            firstCurveIndex = 0;
            secondCurveIndex = 0;
            edgeVector = null;
            toCenterVector = null;
            highlightedLoop = null;
            pickedEdge = null;
            pickedHostElement = null;
            pickedHostSolid = null;
            pickedTargetSolid = null;
            firstRampRunningTangent = null;
            firstRampRunningVector = null;
            secondRampRunningTangent = null;
            secondRampRunningVector = null;
            envRampSolid = null;
            directShapeEntity = null;
            levelElevation = 0.0;
            offsetFromLevel = 0.0;
            hostObjectElevation = 0.0;
            selectionManager = null;
        }

        public Reference FirstReference { get => first; set => first = value; }

        public Reference SecondReference { get => second; set => second = value; }

        public bool IsFirstLeft { get => isFirstLeft; set => isFirstLeft = value; }

        public List<XYZ> Points { get => points; set => points = value; }

        public double FirstParameter { get => firstParameter; set => firstParameter = value; }

        public double SecondParameter { get => secondParameter; set => secondParameter = value; }

        public int FirstCurveIndex { get => firstCurveIndex; set => firstCurveIndex = value; }

        public int SecondCurveIndex { get => secondCurveIndex; set => secondCurveIndex = value; }

        public XYZ EdgeVector { get => edgeVector; set => edgeVector = value; }

        public XYZ ToCenterVector { get => toCenterVector; set => toCenterVector = value; }

        public XYZ FirstRampRunningTangent { get => firstRampRunningTangent; set => firstRampRunningTangent = value; }

        public XYZ FirstRampRunningVector { get => firstRampRunningVector; set => firstRampRunningVector = value; }

        public XYZ SecondRampRunningTangent { get => secondRampRunningTangent; set => secondRampRunningTangent = value; }

        public XYZ SecondRampRunningVector { get => secondRampRunningVector; set => secondRampRunningVector = value; }

        // edge-related data:
        public Curve PickedEdge { get => pickedEdge; set => pickedEdge = value; }

        public HighlightedLoop HighlightedLoop { get => highlightedLoop; set => highlightedLoop = value; }

        public string PickedHostElement { get => pickedHostElement; set => pickedHostElement = value; }

        public string PickedTargetElement { get => pickedTargetElement; set => pickedTargetElement = value; }

        public Solid PickedHostSolid { get => pickedHostSolid; set => pickedHostSolid = value; }

        public Solid PickedTargetSolid { get => pickedTargetSolid; set => pickedTargetSolid = value; }

        public double LevelElevation { get => levelElevation; set => levelElevation = value; }

        public double OffsetFromLevel { get => offsetFromLevel; set => offsetFromLevel = value; }

        public double HostObjectElevation { get => hostObjectElevation; set => hostObjectElevation = value; }

        public EnvRampSolid DirectShapeSolidData { get => envRampSolid; set => envRampSolid = value; }

        public DirectShape DirectShapeEntity { get => directShapeEntity; set => directShapeEntity = value; }

        public SelectionManager SelectionManager { get => selectionManager; set => selectionManager = value; }

        // verification data if all necessary parameters are selected:
        public bool IsDataValid(bool isTargetSpecified, bool isAuto)
        {
            // The expected point count: auto mode needs 2 points, manual mode needs 4, so 3 points
            // is never valid.
            int figSize = 2;
            if (!isAuto)
            {
                figSize = 4;
            }

            // The target solid must be present exactly when a target is requested: a null solid
            // with isTargetSpecified = true fails, and so does a solid with isTargetSpecified =
            // false.
            bool isTargetValid = (pickedTargetSolid == null && !isTargetSpecified)
                            || (pickedTargetSolid != null && isTargetSpecified);

            // The host solid is checked but never set by this class; it comes only through the
            // PickedHostSolid setter.
            return pickedHostElement != null && pickedEdge != null && points.Count == figSize && pickedHostSolid != null && isTargetValid;
        }

        public void GetSolidForTarget(Document doc, Reference targetReference)
        {
            // Stores the target's id and a copy of the first Solid found in its geometry under
            // default Options; other geometry objects are skipped.
            Element targetElement = doc.GetElement(targetReference);
            pickedTargetElement = targetElement.Id.ToString();
            pickedTargetSolid = SolidUtils.Clone(targetElement.get_Geometry(new Options())
                .FirstOrDefault(x => x is Solid) as Solid);
        }

        public void UpdateDataFromTemp(TempDataFromSelection tempDataFromSelection)
        {
            // Only the derived geometry, the DirectShape and its solid data are copied; the
            // references, the picked edge, the host and target data and the elevations keep their
            // current values.
            isFirstLeft = tempDataFromSelection.IsFirstLeft;
            points = tempDataFromSelection.Points;
            firstParameter = tempDataFromSelection.FirstParameter;
            secondParameter = tempDataFromSelection.SecondParameter;
            firstCurveIndex = tempDataFromSelection.FirstCurveIndex;
            secondCurveIndex = tempDataFromSelection.SecondCurveIndex;
            edgeVector = tempDataFromSelection.EdgeVector;
            toCenterVector = tempDataFromSelection.ToCenterVector;
            firstRampRunningTangent = tempDataFromSelection.FirstRampRunningTangent;
            firstRampRunningVector = tempDataFromSelection.FirstRampRunningVector;
            secondRampRunningTangent = tempDataFromSelection.SecondRampRunningTangent;
            secondRampRunningVector = tempDataFromSelection.SecondRampRunningVector;
            directShapeEntity = tempDataFromSelection.DirectShape;
            envRampSolid = tempDataFromSelection.EnvRampSolid;
        }

        public void UpdateDirectShapeSolidData(Document _doc, List<XYZ> points, bool isDefaultBox, bool isLeftFirst, bool isFirstEntry)
        {
            // Passes the points argument rather than the stored Points list, and in a different
            // position: last instead of first.
            envRampSolid.UpdateSolidData(_doc, isDefaultBox, isLeftFirst, isFirstEntry, points);
        }

        /// <summary>
        /// True only for a Floor or a RoofBase whose SlabShapeEditor is non-null; any other element
        /// type returns false.
        /// </summary>
        public bool IsHostElementIsEditable(UIApplication uiapp)
        {
            Document doc = uiapp.ActiveUIDocument.Document;
            ElementId id = new ElementId(int.Parse(PickedHostElement));
            var elem = doc.GetElement(id);
            SlabShapeEditor slabShapeEditor = null;

            Floor floor = elem as Floor;
            if (floor != null)
            {
                slabShapeEditor = floor.SlabShapeEditor;
            }
            else
            {
                RoofBase roofBase = elem as RoofBase;
                if (roofBase != null)
                {
                    slabShapeEditor = roofBase.SlabShapeEditor;
                }
            }

            return slabShapeEditor != null ? true : false;
        }

        public void SelectionManagerInit(Document doc)
        {
            // Each call builds a new setter and manager and resets it, so any state held by an
            // earlier manager is discarded.
            ConformToCurveSetter conformToCurveSetter = new ConformToCurveSetter();
            conformToCurveSetter.Init(doc);
            selectionManager = new SelectionManager(conformToCurveSetter);
            selectionManager.Reset();
        }

        public void UpdateHighlightedLoop(Document doc, Element element, XYZ point)
        {
            // The loop is found from the element and the picked point, and its curves are merged
            // into one spline that becomes the picked edge.
            highlightedLoop = selectionManager.GetCurrentHighlightedLoop(doc, element, point);
            pickedEdge = highlightedLoop.CombineAllCurvesToSpline();
        }

        public void UpdateHighlightedLoopWithNewGeometry(Document doc, XYZ sideFlareOnEdge)
        {
            // Re-reads the host from the document and rebuilds the selection manager before taking
            // the loop at the side-flare point, so the result comes from the document's current
            // state.
            ElementId id = new ElementId(int.Parse(PickedHostElement));
            var elem = doc.GetElement(id);
            SelectionManagerInit(doc);
            UpdateHighlightedLoop(doc, elem, sideFlareOnEdge);
        }

        public bool CheckIfCanSetElevationForCurrentHostObject(UIApplication uiapp, RampPoints rampPoints)
        {
            // Stays true unless the host is a floor or roof with a variable layer and a readable
            // offset, and a bottom starting point lies below level plus offset.
            bool result = true;
            Document doc = uiapp.ActiveUIDocument.Document;
            ElementId id = new ElementId(int.Parse(PickedHostElement));
            var elem = doc.GetElement(id);

            if (elem is HostObject)
            {
                CompoundStructure comStruct = null;

                if (elem is Floor floor)
                {
                    FloorType floorType = floor.FloorType;
                    comStruct = floorType.GetCompoundStructure();
                    // The Revit API reports -1 when the compound structure has no
                    // variable-thickness layer; in that case no elevation limit is checked.
                    int indx = comStruct.VariableLayerIndex;
                    if (indx > -1)
                    {
                        // As in the roof branch, the floor limit is the level elevation plus the
                        // offset parameter.
                        Parameter p = elem.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
                        if (p.AsValueString() != null)
                        {
                            Level l = doc.GetElement(floor.LevelId) as Level;
                            double maxZ = l.ProjectElevation + p.AsDouble();
                            // Fails when either bottom starting point lies below the floor's
                            // level elevation plus offset; with maxZ = 2.0 and a left point at
                            // Z = 1.5, the result is false.
                            if (rampPoints.LeftSide.StartingPointBot.Z < maxZ || rampPoints.RightSide.StartingPointBot.Z < maxZ)
                            {
                                result = false;
                            }
                        }
                    }
                }
                else if (elem is RoofBase roof)
                {
                    // Same test as the floor branch, using the roof's level offset: with level
                    // 10.0 and offset 0.5, maxZ is 10.5, so a right-side bottom point at Z = 10.4
                    // makes the result false.
                    RoofType roofType = roof.RoofType;
                    comStruct = roofType.GetCompoundStructure();
                    int indx = comStruct.VariableLayerIndex;
                    if (indx > -1)
                    {
                        ElementId level = roof.LevelId;
                        Level l = doc.GetElement(level) as Level;
                        double levelElevation = l.ProjectElevation;
                        Parameter p = elem.get_Parameter(BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM);
                        if (p.AsValueString() != null)
                        {
                            double elevation = p.AsDouble();
                            double maxZ = levelElevation + elevation;
                            if (rampPoints.LeftSide.StartingPointBot.Z < maxZ || rampPoints.RightSide.StartingPointBot.Z < maxZ)
                            {
                                result = false;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Fills the elevation fields from the host's level and offset parameter; hosts that are
        /// not floors or roofs leave them unchanged.
        /// </summary>
        public void InitData(UIApplication uiapp)
        {
            Document doc = uiapp.ActiveUIDocument.Document;
            ElementId id = new ElementId(int.Parse(PickedHostElement));
            var elem = doc.GetElement(id);

            if (elem is HostObject)
            {
                if (elem is Floor floor)
                {
                    ElementId level = floor.LevelId;
                    Level l = doc.GetElement(level) as Level;
                    levelElevation = l.ProjectElevation;
                    Parameter p = elem.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
                    // When the parameter has no value string, levelElevation is already updated
                    // but offsetFromLevel and hostObjectElevation keep their previous values.
                    if (p.AsValueString() != null)
                    {
                        offsetFromLevel = p.AsDouble();
                        // For example, a level at 12.0 with an offset of 0.25 gives a host
                        // elevation of 12.25, in the document's internal units.
                        hostObjectElevation = levelElevation + offsetFromLevel;
                    }
                }
                else if (elem is RoofBase roof)
                {
                    ElementId level = roof.LevelId;
                    Level l = doc.GetElement(level) as Level;
                    levelElevation = l.ProjectElevation;
                    Parameter p = elem.get_Parameter(BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM);
                    // Same rule as the floor branch: without a value string, only levelElevation
                    // changes.
                    if (p.AsValueString() != null)
                    {
                        offsetFromLevel = p.AsDouble();
                        hostObjectElevation = levelElevation + offsetFromLevel;
                    }
                }
            }
        }
    }
}
