/*
 * Collects the state built up while a user picks a host element, an edge and points for a curb
 * ramp, and checks that state. This state includes references, picked points, curve parameters and
 * indices, direction vectors, the picked edge, host and target ids and solids, elevations, the
 * direct shape and a selection manager. Host and target elements are kept as id strings and turned
 * back into elements with ElementId.Parse, so PickedHostElement must be set before the methods
 * that read the host. SelectionManagerInit must run before UpdateHighlightedLoop, because the loop
 * comes from the selection manager. UpdateDataFromTemp takes computed geometry from a temporary
 * object, and IsDataValid checks that the fields needed for a ramp are complete.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurbRampCreator.Common;
using CurbRampCreator.Main.Selection;
using CurbRampCreator.Main.Selection.Highlight;

namespace CurbRampCreator.Entities
{
    /// <summary>
    /// Data from Selection by user
    /// </summary>
    public class DataFromSelection
    {
        private Reference _firstReference;
        private Reference _secondReference;
        private bool _isFirstLeft;
        /// <summary>
        /// Picked points; IsDataValid expects exactly 2 of them in auto mode and 4 in manual mode.
        /// </summary>
        private List<XYZ> _points;
        private double _firstParameter;
        private double _secondParameter;
        private int _firstCurveIndex;
        private int _secondCurveIndex;
        private XYZ _edgeVector;
        private XYZ _toCenterVector;
        private XYZ _firstRampRunningTangent;
        private XYZ _firstRampRunningVector;
        private XYZ _secondRampRunningTangent;
        private XYZ _secondRampRunningVector;
        /// <summary>
        /// Always the spline that UpdateHighlightedLoop builds from the current highlighted loop,
        /// so it matches that loop.
        /// </summary>
        private Curve _pickedEdge;
        private HighlightedLoop _highlightedLoop;
        /// <summary>
        /// Element id kept as a string and turned back into an element with ElementId.Parse.
        /// </summary>
        private string _pickedHostElement;
        private string _pickedTargetElement;
        private Solid _pickedHostSolid;
        private Solid _pickedTargetSolid;
        private double _levelElevation;
        private double _offsetFromLevel;
        /// <summary>
        /// Set by InitData as LevelElevation plus OffsetFromLevel.
        /// </summary>
        private double _hostObjectElevation;
        private EnvRampSolid _directShapeSolidData;
        private DirectShape _directShapeEntity;
        /// <summary>
        /// Built by SelectionManagerInit; UpdateHighlightedLoop needs it.
        /// </summary>
        private SelectionManager _selManager;

        /// <summary>
        /// Starts with no references, solids or vectors. Points starts as an empty list rather than
        /// null, so Points.Count in IsDataValid can run before any pick.
        /// </summary>
        public DataFromSelection()
        {
            _firstReference = null;
            _secondReference = null;
            _isFirstLeft = true;
            _points = new List<XYZ>();
            _firstParameter = 0.0;
            _secondParameter = 0.0;
            _firstCurveIndex = 0;
            _secondCurveIndex = 0;
            _edgeVector = null;
            _toCenterVector = null;
            _highlightedLoop = null;
            _pickedEdge = null;
            _pickedHostElement = null;
            _pickedHostSolid = null;
            _pickedTargetSolid = null;
            _firstRampRunningTangent = null;
            _firstRampRunningVector = null;
            _secondRampRunningTangent = null;
            _secondRampRunningVector = null;
            _directShapeSolidData = null;
            _directShapeEntity = null;
            _levelElevation = 0.0;
            _offsetFromLevel = 0.0;
            _hostObjectElevation = 0.0;
            _selManager = null;
        }

        public Reference FirstReference { get => _firstReference; set => _firstReference = value; }
        public Reference SecondReference { get => _secondReference; set => _secondReference = value; }
        public bool IsFirstLeft { get => _isFirstLeft; set => _isFirstLeft = value; }
        /// <summary>
        /// UpdateDataFromTemp stores the temp object's list reference itself, so later changes to
        /// that list also show here.
        /// </summary>
        public List<XYZ> Points { get => _points; set => _points = value; }
        public double FirstParameter { get => _firstParameter; set => _firstParameter = value; }
        public double SecondParameter { get => _secondParameter; set => _secondParameter = value; }
        public int FirstCurveIndex { get => _firstCurveIndex; set => _firstCurveIndex = value; }
        public int SecondCurveIndex { get => _secondCurveIndex; set => _secondCurveIndex = value; }
        public XYZ EdgeVector { get => _edgeVector; set => _edgeVector = value; }
        public XYZ ToCenterVector { get => _toCenterVector; set => _toCenterVector = value; }
        public XYZ FirstRampRunningTangent { get => _firstRampRunningTangent; set => _firstRampRunningTangent = value; }
        public XYZ FirstRampRunningVector { get => _firstRampRunningVector; set => _firstRampRunningVector = value; }
        public XYZ SecondRampRunningTangent { get => _secondRampRunningTangent; set => _secondRampRunningTangent = value; }
        public XYZ SecondRampRunningVector { get => _secondRampRunningVector; set => _secondRampRunningVector = value; }
        public Curve PickedEdge { get => _pickedEdge; set => _pickedEdge = value; }
        public HighlightedLoop HighlightedLoop { get => _highlightedLoop; set => _highlightedLoop = value; }
        public string PickedHostElement { get => _pickedHostElement; set => _pickedHostElement = value; }
        public string PickedTargetElement { get => _pickedTargetElement; set => _pickedTargetElement = value; }
        public Solid PickedHostSolid { get => _pickedHostSolid; set => _pickedHostSolid = value; }
        public Solid PickedTargetSolid { get => _pickedTargetSolid; set => _pickedTargetSolid = value; }
        public double LevelElevation { get => _levelElevation; set => _levelElevation = value; }
        public double OffsetFromLevel { get => _offsetFromLevel; set => _offsetFromLevel = value; }
        public double HostObjectElevation { get => _hostObjectElevation; set => _hostObjectElevation = value; }
        public EnvRampSolid DirectShapeSolidData { get => _directShapeSolidData; set => _directShapeSolidData = value; }
        public DirectShape DirectShapeEntity { get => _directShapeEntity; set => _directShapeEntity = value; }
        public SelectionManager SelectionManager { get => _selManager; set => _selManager = value; }

        /// <summary>
        /// Check if Direct Shape Data are valid
        /// </summary>
        /// <returns>return true if valid natherwise false</returns>
        public bool IsDataValid(bool isTargetSpecified, bool isAuto)
        {
            // A point count of 2 is required in auto mode; when isAuto is false the count is 4
            // instead.
            int size = 2;
            if (!isAuto)
                size = 4;

            // The target solid must be present exactly when a target is specified. With a target
            // specified but no solid, or a solid left over while no target is specified, the data
            // is invalid.
            bool targetSolid =
                        (((_pickedTargetSolid == null) && !isTargetSpecified)
                         || (_pickedTargetSolid != null) && isTargetSpecified);

            // Host id, picked edge and host solid must all be set, and the point count must equal
            // the expected size exactly. For example, 3 points in manual mode fail.
            bool isDataValid = _pickedHostElement != null &&
                _pickedEdge != null &&
                this._points.Count == size &&
                this._pickedHostSolid != null
                && targetSolid;

            return isDataValid;
        }


        /// <summary>
        /// Save Solid of Target choosen by user
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="targetReference"></param>
        public void GetSolidForTarget(Document doc, Reference targetReference)
        {
            // The target id is stored even if no solid is found below, so PickedTargetElement can
            // be set while PickedTargetSolid is null.
            Element targetElement = doc.GetElement(targetReference);
            _pickedTargetElement = targetElement.Id.ToString();
            // Takes the first top-level Solid from the element's geometry with default Options. A
            // solid nested inside a GeometryInstance is not found by this search.
            var i = targetElement.get_Geometry(new Options()).FirstOrDefault(o => o is Solid);
            // Stores a clone of the solid. If no solid was found the field becomes null, and
            // IsDataValid then fails whenever a target is specified.
            _pickedTargetSolid = i is Solid solid ? SolidUtils.Clone(solid) : null;
        }


        /// <summary>
        /// Copies only the computed geometry and direct shape fields. References, picked edge,
        /// highlighted loop, host and target data, elevations and the selection manager keep their
        /// current values.
        /// </summary>
        public void UpdateDataFromTemp(TempDataFromSelection tempDataFromSelection)
        {
            this._isFirstLeft = tempDataFromSelection.IsFirstLeft;
            this._points = tempDataFromSelection.Points;
            this._firstParameter = tempDataFromSelection.FirstParameter;
            this._secondParameter = tempDataFromSelection.SecondParameter;
            this._firstCurveIndex = tempDataFromSelection.FirstCurveIndex;
            this._secondCurveIndex = tempDataFromSelection.SecondCurveIndex;
            this._edgeVector = tempDataFromSelection.EdgeVector;
            this._toCenterVector = tempDataFromSelection.ToCenterVector;
            this._firstRampRunningTangent = tempDataFromSelection.FirstRampRunningTangent;
            this._firstRampRunningVector = tempDataFromSelection.FirstRampRunningVector;
            this._secondRampRunningTangent = tempDataFromSelection.SecondRampRunningTangent;
            this._secondRampRunningVector = tempDataFromSelection.SecondRampRunningVector;
            this._directShapeEntity = tempDataFromSelection.DirectShape;
            this._directShapeSolidData = tempDataFromSelection.EnvRampSolid;
        }


        /// <summary>
        /// Update Direct Shape solid
        /// </summary>
        /// <param name="_doc"></param>
        /// <param name="points">points</param>
        /// <param name="isDefaultBox">check if default box</param>
        /// <param name="isLeftFirst">check if first point is left</param>
        /// <param name="isFirstEntry">check if is first entry</param>
        public void UpdateDirectShapeSolidData(Document _doc, List<XYZ> points, bool isDefaultBox, bool isLeftFirst, bool isFirstEntry)
        {
            // Delegates to the stored EnvRampSolid, which must already be set, for example by
            // UpdateDataFromTemp. If it is null, this call throws NullReferenceException.
            _directShapeSolidData.UpdateSolidData(_doc, isDefaultBox, isLeftFirst, isFirstEntry, points);
        }

        /// <summary>
        /// Returns true only when the host is a Floor, Toposolid or RoofBase whose slab shape
        /// editor is not null. Any other element type leaves the editor null and returns false.
        /// </summary>
        public bool IsHostElementIsEditable(UIApplication uiapp)
        {
            Document _doc = uiapp.ActiveUIDocument.Document;
            Element hostElement = _doc.GetElement(ElementId.Parse(PickedHostElement));

            SlabShapeEditor slabShapeEditor = null;

            if (hostElement is Floor floor)
            {
                slabShapeEditor = floor.SlabShapeEditor;
            }
            else if (hostElement is Toposolid toposolid)
            {
                slabShapeEditor = toposolid.GetSlabShapeEditor();
            }
            else if (hostElement is RoofBase roofBase)
            {
                slabShapeEditor = roofBase.SlabShapeEditor;
            }

            return slabShapeEditor != null;
        }

        public void SelectionManagerInit(Document doc)
        {
            // The setter is initialized with the document before it is handed to the new manager.
            ConformToCurveSetter ctc = new ConformToCurveSetter();
            ctc.Init(doc);
            // Replaces any earlier manager; Reset then starts it from a clean selection state.
            _selManager = new SelectionManager(ctc);
            _selManager.Reset();
        }

        public void UpdateHighlightedLoop(Document doc, Element element, XYZ point)
        {
            // Asks the selection manager for the loop at the given point on the element.
            this._highlightedLoop = _selManager.GetCurrentHighlightedLoop(doc, element, point);
            // Combines the loop's curves into one spline and stores it as the picked edge, so the
            // edge follows each new loop.
            _pickedEdge = _highlightedLoop.CombineAllCurvesToSpline();
        }


        /// <summary>
        /// Rebuilds the selection manager on every call, then finds the loop on the host's current
        /// geometry at the given side flare point. This keeps the edge in line with the host after
        /// it has been modified.
        /// </summary>
        public void UpdateHighlightedLoopWithNewGeometry(Document doc, XYZ sideFlareOnEdge)
        {
            Element element = doc.GetElement(ElementId.Parse(PickedHostElement));

            SelectionManagerInit(doc);
            UpdateHighlightedLoop(doc, element, sideFlareOnEdge);
        }

        /// <summary>
        /// Returns false when the host's type has a variable thickness layer and the bottom
        /// starting point of either ramp side lies below the host's elevation. Otherwise it returns
        /// true, including for non-HostObject elements or types without a variable layer.
        /// </summary>
        public bool CheckIfCanSetElevationForCurrentHostObject(UIApplication uiapp, RampPoints rampPoints)
        {
            bool dontOverlap = true;
            Document doc = uiapp.ActiveUIDocument.Document;
            Element element = doc.GetElement(ElementId.Parse(_pickedHostElement));
            if (element is HostObject)
            {
                CompoundStructure cs = null;
                if (element is Floor)
                {
                    Floor fl = element as Floor;
                    // Get variable thickness layer from what ever given hostObject we receive
                    FloorType flType = fl.FloorType as FloorType;
                    cs = flType.GetCompoundStructure();
                    // VariableLayerIndex is -1 when the compound structure has no variable
                    // thickness layer, so the check is skipped in that case.
                    int variableThicknesLayerIndex1 = cs.VariableLayerIndex;
                    if (variableThicknesLayerIndex1 > -1)
                    {
                        Parameter parameter = element.get_Parameter(BuiltInParameter.STRUCTURAL_ELEVATION_AT_TOP);
                        // The comparison runs only when the parameter has a value string;
                        // otherwise the result stays true.
                        if (parameter.AsValueString() != null)
                        {
                            double curEleveationHost = parameter.AsDouble();
                            // For a floor, the structural top elevation is compared directly with
                            // both sides' bottom Z.
                            if (rampPoints.LeftSide.StartingPointBot.Z < curEleveationHost || rampPoints.RightSide.StartingPointBot.Z < curEleveationHost)
                            {
                                dontOverlap = false;
                            }
                        }
                    }
                }
                else if (element is Toposolid)
                {
                    Toposolid toposolid = element as Toposolid;
                    ToposolidType toposolidType = doc.GetElement(toposolid.GetTypeId()) as ToposolidType;
                    cs = toposolidType.GetCompoundStructure();
                    int variableThicknesLayerIndex1 = cs.VariableLayerIndex;
                    if (variableThicknesLayerIndex1 > -1)
                    {
                        // For a toposolid, the offset parameter value is compared on its own,
                        // without adding a level elevation.
                        Parameter parameter = element.get_Parameter(BuiltInParameter.TOPOSOLID_OFFSET_PARAM);
                        if (parameter.AsValueString() != null)
                        {
                            double curEleveationHost = parameter.AsDouble();
                            if (rampPoints.LeftSide.StartingPointBot.Z < curEleveationHost || rampPoints.RightSide.StartingPointBot.Z < curEleveationHost)
                            {
                                dontOverlap = false;
                            }
                        }
                    }
                }
                else if (element is RoofBase)
                {
                    RoofBase roof = element as RoofBase;
                    RoofType roofType = roof.RoofType as RoofType;
                    cs = roofType.GetCompoundStructure();
                    int variableThicknesLayerIndex1 = cs.VariableLayerIndex;
                    if (variableThicknesLayerIndex1 > -1)
                    {
                        ElementId levelId = roof.LevelId;
                        Level level = doc.GetElement(levelId) as Level;
                        double eleveationOfLevel = level.ProjectElevation;
                        Parameter parameter = element.get_Parameter(BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM);
                        if (parameter.AsValueString() != null)
                        {
                            double curEleveationHost = parameter.AsDouble();
                            // For a roof, the level's project elevation is added to the roof's
                            // level offset. For example, a level at 10.0 with an offset of 0.5
                            // gives 10.5, and a left bottom Z of 10.4 then returns false.
                            double sum = eleveationOfLevel + curEleveationHost;
                            if (rampPoints.LeftSide.StartingPointBot.Z < sum || rampPoints.RightSide.StartingPointBot.Z < sum)
                            {
                                dontOverlap = false;
                            }
                        }
                    }
                }
            }
            return dontOverlap;
        }


        /// <summary>
        /// Fills LevelElevation, OffsetFromLevel and HostObjectElevation from the host's level and
        /// its type-specific offset parameter. For example, a level at 12.0 with an offset of -0.25
        /// gives 11.75. Non-host elements change none of the three values.
        /// </summary>
        public void InitData(UIApplication uiapp)
        {
            Document doc = uiapp.ActiveUIDocument.Document;
            Element element = doc.GetElement(ElementId.Parse(_pickedHostElement));
            if (element is HostObject)
            {
                if (element is Floor floor)
                {
                    ElementId idLevel = floor.LevelId;
                    Level level = doc.GetElement(idLevel) as Level;
                    // The level elevation is set even when the offset parameter below has no value
                    // string. In that case the offset and host elevation keep their previous
                    // values.
                    _levelElevation = level.ProjectElevation;
                    Parameter parameter = element.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
                    if (parameter.AsValueString() != null)
                    {
                        _offsetFromLevel = parameter.AsDouble();
                        _hostObjectElevation = _levelElevation + _offsetFromLevel;
                    }
                }
                else if (element is Toposolid toposolid)
                {
                    ElementId idLevel = toposolid.LevelId;
                    Level level = doc.GetElement(idLevel) as Level;
                    // Toposolids take their offset from the toposolid offset parameter, and the
                    // host elevation adds it to the level elevation.
                    _levelElevation = level.ProjectElevation;
                    Parameter parameter = element.get_Parameter(BuiltInParameter.TOPOSOLID_OFFSET_PARAM);
                    if (parameter.AsValueString() != null)
                    {
                        _offsetFromLevel = parameter.AsDouble();
                        _hostObjectElevation = _levelElevation + _offsetFromLevel;
                    }
                }
                else if (element is RoofBase roof)
                {
                    ElementId idLevel = roof.LevelId;
                    Level level = doc.GetElement(idLevel) as Level;
                    // Roofs take their offset from the roof level offset parameter; the sum is the
                    // same as for floors.
                    _levelElevation = level.ProjectElevation;
                    Parameter parameter = element.get_Parameter(BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM);
                    if (parameter.AsValueString() != null)
                    {
                        _offsetFromLevel = parameter.AsDouble();
                        _hostObjectElevation = _levelElevation + _offsetFromLevel;
                    }
                }
            }
        }
    }
}
