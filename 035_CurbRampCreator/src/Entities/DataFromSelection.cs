/*
 * Holds the state built up while a user picks a host floor or roof, an edge on it and an optional
 * target element for a curb ramp in Revit. It also derives validity checks and elevations from
 * that state. Most members are plain get/set pairs. Other code fills them directly or copies a
 * batch in through UpdateDataFromTemp. PickedHostElement keeps the host id as text, which several
 * methods parse back into an ElementId, so it must be set before they run. SelectionManagerInit
 * must run before UpdateHighlightedLoop, because that method calls into SelectionManager.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurbRampCreator.Common;
using CurbRampCreator.Main.Selection;
using CurbRampCreator.Main.Selection.Highlight;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CurbRampCreator.Entities
{
    /// <summary>
    /// Mutable holder with no checks in its setters, so any member can be null until something
    /// assigns it; IsDataValid is the gate for whether enough has been collected.
    /// </summary>
    public class DataFromSelection
    {
        #region Private Fields

        private Reference firstReference;
        private Reference secondReference;

        /// <summary>
        /// Starts as true; only the constructor and UpdateDataFromTemp set it here.
        /// </summary>
        private bool isFirstLeft;

        /// <summary>
        /// IsDataValid requires exactly 2 entries here in auto mode and 4 otherwise.
        /// </summary>
        private List<XYZ> points;
        private double firstParameter;
        private double secondParameter;

        private int firstCurveIndex;
        private int secondCurveIndex;

        //Vector from the current start on the road edge to the next one (edge direction)
        private XYZ edgeVector;

        //Vector from the projection of the current host element center on the current 
        //highlighted edge to the edge start (of the current direction)
        private XYZ toCenterVector;

        private XYZ  firstRampRunningTangent;

        private XYZ firstRampRunningVector;

        private XYZ secondRampRunningTangent;

        private XYZ secondRampRunningVector;

        //Edge on the surface/roof/face of the hosting element
        private Curve pickedEdge;

        //Highlighted loop with edge from above
        private HighlightedLoop highlightedLoop;

        //Id of the selected hosting element as a string
        private string pickedHostElement;
        //Id of the selected target element as a string
        private string pickedTargetElement;

        //GeometryObject that we get after selecting the hosting surface
        private Solid pickedHostSolid;
        //GeometryObject that we get after selecting the target element
        private Solid pickedTargetSolid;

        /// <summary>
        /// Filled by InitData from the host's level, in the document's internal length units as
        /// returned by Level.ProjectElevation.
        /// </summary>
        private double levelElevation;
        /// <summary>
        /// The host's floor or roof offset parameter, read by InitData only when the parameter has
        /// a value string.
        /// </summary>
        private double offsetFromLevel;
        /// <summary>
        /// Sum of levelElevation and offsetFromLevel; for example, a level at 10.0 with an offset
        /// of 0.5 gives 10.5.
        /// </summary>
        private double hostObjectElevation;

        /// <summary>
        /// UpdateDirectShapeSolidData calls into this object, so it must be assigned before that
        /// method runs.
        /// </summary>
        private EnvRampSolid directShapeSolidData;
        private DirectShape directShapeEntity;
        /// <summary>
        /// Created by SelectionManagerInit; UpdateHighlightedLoop dereferences it without a null
        /// check.
        /// </summary>
        private SelectionManager selectionManager;
        #endregion Private Fields

        #region Public Constructor

        /// <summary>
        /// Leaves every reference null and every number zero, except for an empty point list and
        /// isFirstLeft set to true, so IsDataValid returns false until the pick data is filled in.
        /// </summary>
        public DataFromSelection()
        {
            firstReference = null;
            secondReference = null;
            isFirstLeft = true;
            points = new List<XYZ>();
            firstParameter = 0;
            secondParameter = 0;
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
            directShapeSolidData = null;
            directShapeEntity = null;
            levelElevation = 0.0;
            offsetFromLevel = 0.0;
            hostObjectElevation = 0.0;
            selectionManager = null;
        }

        #endregion Public Constructor

        #region Public Properties

        public Reference FirstReference
        {
            get { return firstReference; }
            set { firstReference = value; }
        }
        public Reference SecondReference
        {
            get { return secondReference; }
            set { secondReference = value; }
        }

        public bool IsFirstLeft
        {
            get { return isFirstLeft; }
            set { isFirstLeft = value; }
        }

        /// <summary>
        /// The setter swaps the list reference rather than copying items, so after
        /// UpdateDataFromTemp this list is the same object held by the temp data.
        /// </summary>
        public List<XYZ> Points
        {
            get { return points; }
            set { points = value; }
        }        
        public double FirstParameter
        {
            get { return firstParameter; }
            set { firstParameter = value; }
        }
        public double SecondParameter
        {
            get { return secondParameter; }
            set { secondParameter = value; }
        }
        public int FirstCurveIndex
        {
            get { return firstCurveIndex; }
            set { firstCurveIndex = value; }
        }
        public int SecondCurveIndex
        {
            get { return secondCurveIndex; }
            set { secondCurveIndex = value; }
        }
        public XYZ EdgeVector
        {
            get { return edgeVector; }
            set { edgeVector = value; }
        }
        public XYZ ToCenterVector
        {
            get { return toCenterVector; }
            set { toCenterVector = value; }
        }
        public XYZ FirstRampRunningTangent
        {
            get { return firstRampRunningTangent; }
            set { firstRampRunningTangent = value; }
        }
        public XYZ FirstRampRunningVector
        {
            get { return firstRampRunningVector; }
            set { firstRampRunningVector = value; }
        }
        public XYZ SecondRampRunningTangent
        {
            get { return secondRampRunningTangent; }
            set { secondRampRunningTangent = value; }
        }
        public XYZ SecondRampRunningVector
        {
            get { return secondRampRunningVector; }
            set { secondRampRunningVector = value; }
        }
        public Curve PickedEdge
        {
            get { return pickedEdge; }
            set { pickedEdge = value; }
        }
        public HighlightedLoop HighlightedLoop
        {
            get { return highlightedLoop; }
            set { highlightedLoop = value; }
        }
        public string PickedHostElement
        {
            get { return pickedHostElement; }
            set { pickedHostElement = value; }
        }
        public string PickedTargetElement
        {
            get { return pickedTargetElement; }
            set { pickedTargetElement = value; }
        }
        public Solid PickedHostSolid
        {
            get { return pickedHostSolid; }
            set { pickedHostSolid = value; }
        }
        public Solid PickedTargetSolid
        {
            get { return pickedTargetSolid; }
            set { pickedTargetSolid = value; }
        }
        public double LevelElevation
        {
            get { return levelElevation; }
            set { levelElevation = value; }
        }
        public double OffsetFromLevel
        {
            get { return offsetFromLevel; }
            set { offsetFromLevel = value; }
        }
        public double HostObjectElevation
        {
            get { return hostObjectElevation; }
            set { hostObjectElevation = value; }
        }
        public EnvRampSolid DirectShapeSolidData
        {
            get { return directShapeSolidData; }
            set { directShapeSolidData = value; }
        }
        public DirectShape DirectShapeEntity
        {
            get { return directShapeEntity; }
            set { directShapeEntity = value; }
        }
        public SelectionManager SelectionManager
        {
            get { return selectionManager; }
            set { selectionManager = value; }
        }
        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Reports whether the collected picks are complete. A host id, an edge, a host solid and
        /// the expected number of points are all required, and the target solid's presence must
        /// agree with isTargetSpecified.
        /// </summary>
        public bool IsDataValid(bool isTargetSpecified, bool isAuto)
        {
            // Expected point count: 2 when isAuto is true, 4 otherwise; a list of 3 therefore
            // fails in both modes.
            int iteration = isAuto ? 2 : 4;

            // True only when a target solid exists exactly when one is requested. A requested
            // target with no solid fails, and so does an unrequested target that still has a
            // solid.
            bool flag = (pickedTargetSolid == null && !isTargetSpecified)
                        || (pickedTargetSolid != null && isTargetSpecified);

            bool b = (pickedHostElement != null
                   && pickedEdge != null
                   && points.Count == iteration
                   && pickedHostSolid != null)
                   && flag;

            return b;
        }

        /// <summary>
        /// Reads the target element's default geometry, stores its id as text and keeps a clone of
        /// the first top-level Solid. Solids nested inside geometry instances are not searched. A
        /// null element from GetElement throws at the Id access.
        /// </summary>
        public void GetSolidForTarget(Document doc , Reference targetReference)
        {
            var neededElement = doc.GetElement(targetReference);

            pickedTargetElement = neededElement.Id.ToString();

            // If no Solid is found, the field becomes null, so IsDataValid fails for a run that
            // specifies a target.
            pickedTargetSolid = neededElement.get_Geometry(new Options())
                                .FirstOrDefault(x => x is Solid) is Solid solid ? SolidUtils.Clone(solid) : null;                                                                
        }

        /// <summary>
        /// Copies only the edge and ramp geometry results, the point list, the side flag and the
        /// direct-shape pair from the temp data. References, host and target ids, solids, the edge,
        /// the loop, elevations and the selection manager are left as they were.
        /// </summary>
        public void UpdateDataFromTemp(TempDataFromSelection tempDataFromSelection)
        {
            IsFirstLeft = tempDataFromSelection.IsFirstLeft;
            Points = tempDataFromSelection.Points;
            FirstParameter = tempDataFromSelection.FirstParameter;
            SecondParameter = tempDataFromSelection.SecondParameter;
            FirstCurveIndex = tempDataFromSelection.FirstCurveIndex;
            SecondCurveIndex = tempDataFromSelection.SecondCurveIndex;
            EdgeVector = tempDataFromSelection.EdgeVector;
            ToCenterVector = tempDataFromSelection.ToCenterVector;
            FirstRampRunningTangent = tempDataFromSelection.FirstRampRunningTangent;
            FirstRampRunningVector = tempDataFromSelection.FirstRampRunningVector;
            SecondRampRunningTangent = tempDataFromSelection.SecondRampRunningTangent;
            SecondRampRunningVector = tempDataFromSelection.SecondRampRunningVector;
            DirectShapeEntity = tempDataFromSelection.DirectShape;
            DirectShapeSolidData = tempDataFromSelection.EnvRampSolid;
        }

        /// <summary>
        /// Pure delegation to the stored EnvRampSolid, passing the points last; throws if
        /// DirectShapeSolidData has not been assigned.
        /// </summary>
        public void UpdateDirectShapeSolidData(Document _doc, 
                                               List<XYZ> points, 
                                               bool isDefaultBox, 
                                               bool isLeftFirst,
                                               bool isFirstEntry)
        {
            DirectShapeSolidData.UpdateSolidData(_doc, 
                                                 isDefaultBox, 
                                                 isLeftFirst,
                                                 isFirstEntry,
                                                 points);
        }

        /// <summary>
        /// Returns true only when the host parses to a Floor or a RoofBase whose SlabShapeEditor is
        /// non-null; any other element type yields false.
        /// </summary>
        public bool IsHostElementIsEditable(UIApplication uiapp)
        {
            //Getting document and host element
            Document doc = uiapp.ActiveUIDocument.Document;
            // ElementId.Parse needs PickedHostElement to hold the id text written by the selection
            // code; a null or malformed string throws here.
            Element element = doc.GetElement(ElementId.Parse(PickedHostElement));
            SlabShapeEditor editor = null;

            Floor floor = element as Floor;
            if (floor != null) editor = floor.SlabShapeEditor;
            else
            {
                RoofBase roof = element as RoofBase;
                if (roof != null) editor = roof.SlabShapeEditor;
            }

            return (editor != null);
        }

        /// <summary>
        /// Builds a fresh ConformToCurveSetter bound to the document, wraps it in a new
        /// SelectionManager and resets it. Any earlier manager and its state are dropped.
        /// </summary>
        public void SelectionManagerInit(Document doc)
        {
            ConformToCurveSetter geometryBuilder = new ConformToCurveSetter();
            geometryBuilder.Init(doc);

            SelectionManager = new SelectionManager(geometryBuilder);

            SelectionManager.Reset();
        }

        /// <summary>
        /// Asks the selection manager for the loop under the given point on the element and merges
        /// all of its curves into one spline, which becomes PickedEdge. Each call overwrites both
        /// values.
        /// </summary>
        public void UpdateHighlightedLoop(Document doc, Element element, XYZ point)
        {
            HighlightedLoop = SelectionManager.GetCurrentHighlightedLoop(doc, element, point);
            PickedEdge = HighlightedLoop.CombineAllCurvesToSpline();
        }

        /// <summary>
        /// Re-fetches the host from its stored id and rebuilds the selection manager before
        /// recomputing the loop. The loop is therefore found against the document's current
        /// geometry, and the previous manager's state is not reused.
        /// </summary>
        public void UpdateHighlightedLoopWithNewGeometry(Document doc, XYZ sideFlareOnEdge)
        {
            Element element = doc.GetElement(ElementId.Parse(PickedHostElement));
            SelectionManagerInit(doc);
            UpdateHighlightedLoop(doc, element, sideFlareOnEdge);
        }

        /// <summary>
        /// Returns false only for a Floor or RoofBase whose type has a variable-thickness layer, a
        /// readable offset parameter and a left or right ramp bottom start point below the level
        /// elevation plus that offset. Every other case returns true, including non-host elements.
        /// </summary>
        public bool CheckIfCanSetElevationForCurrentHostObject(UIApplication uiapp,
                                                               RampPoints rampPoints)
        {            
            Document doc = uiapp.ActiveUIDocument.Document;
            // Int32.Parse expects PickedHostElement to be plain decimal integer text and throws on
            // null or other text.
            Element elementHost = doc.GetElement
                                          (new ElementId(Int32.Parse(PickedHostElement)));
            
            bool b = true;
            if (elementHost is HostObject)
            {
                CompoundStructure compoundStructure = null;
                if (elementHost is Floor)
                {
                    FloorType floorType = (elementHost as Floor).FloorType;
                    compoundStructure = floorType.GetCompoundStructure();
                    // A VariableLayerIndex of -1 means the compound structure has no variable
                    // layer, and then no elevation limit is checked.
                    if (compoundStructure.VariableLayerIndex > -1)
                    {
                        Parameter parameter = elementHost.get_Parameter
                                      (BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
                        // Skips the comparison when the offset parameter has no displayable value.
                        if (parameter.AsValueString() != null)
                        {
                            double offset = parameter.AsDouble();
                            // For a floor, the bottom Z values are compared with the level's
                            // project elevation plus the floor offset.
                            Level level = doc.GetElement(elementHost.LevelId) as Level;
                            double sumToCompare = level.ProjectElevation + offset;
                            // Worked case: a level at 10.0 with an offset of 0.5 gives 10.5, so a
                            // left bottom start Z of 10.3 makes the result false even if the right
                            // side is higher.
                            if (rampPoints.LeftSide.StartingPointBot.Z < sumToCompare
                             || rampPoints.RightSide.StartingPointBot.Z < sumToCompare)
                                b = false;
                        }
                    }
                }
                else if (elementHost is RoofBase)
                {
                    RoofType roofType = (elementHost as RoofBase).RoofType;
                    compoundStructure = roofType.GetCompoundStructure();
                    // The roof branch mirrors the floor branch but reads the roof level offset
                    // parameter.
                    if (compoundStructure.VariableLayerIndex > -1)
                    {
                        ElementId levelId = (elementHost as Element).LevelId;
                        Level level = doc.GetElement(levelId) as Level;
                        double levelElevation = level.ProjectElevation;
                        Parameter parameter = elementHost.get_Parameter
                                     (BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM);
                        if (parameter.AsValueString() != null)
                        {
                            double offset = parameter.AsDouble();
                            double sumToCompare = levelElevation + offset;
                            if (rampPoints.LeftSide.StartingPointBot.Z < sumToCompare
                             || rampPoints.RightSide.StartingPointBot.Z < sumToCompare)
                                b = false;
                        }
                    }
                }
            }
            return b;
        }

        /// <summary>
        /// Caches the host's level elevation, offset and combined elevation for a Floor or
        /// RoofBase. For other elements the fields keep their previous values.
        /// </summary>
        public void InitData(UIApplication uiapp)
        {
            Document doc = uiapp.ActiveUIDocument.Document;
            Element element = doc.GetElement
                                          (new ElementId(Int32.Parse(PickedHostElement)));

            if (element is HostObject)
            {
                Floor floor = element as Floor;
                // levelElevation is stored before the parameter check. If the offset has no value
                // string, offsetFromLevel and hostObjectElevation keep their earlier values while
                // levelElevation changes.
                if (floor != null)
                {
                    ElementId levelId = (element as Element).LevelId;
                    Level level = doc.GetElement(levelId) as Level;
                    levelElevation = level.ProjectElevation;
                    Parameter parameter = element.get_Parameter
                                     (BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
                    if (parameter.AsValueString() != null)
                    {
                        offsetFromLevel = parameter.AsDouble();
                        hostObjectElevation = levelElevation + offsetFromLevel;
                    }
                    // Returns early once the floor is handled, so the roof branch below is reached
                    // only for non-floor hosts.
                    return;
                }
                                
                RoofBase roof = element as RoofBase;
                // Same steps as the floor branch, using the roof level offset parameter.
                if (roof != null)
                {
                    ElementId levelId = (element as Element).LevelId;
                    Level level = doc.GetElement(levelId) as Level;
                    levelElevation = level.ProjectElevation;
                    Parameter parameter = element.get_Parameter
                                     (BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM);
                    if (parameter.AsValueString() != null)
                    {
                        offsetFromLevel = parameter.AsDouble();
                        hostObjectElevation = levelElevation + offsetFromLevel;
                    }
                }
            }
        }

        #endregion Public Methods
    }
}
