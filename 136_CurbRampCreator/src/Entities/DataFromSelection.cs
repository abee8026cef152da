using Autodesk.Revit.DB;
using CurbRampCreator.Common;
using CurbRampCreator.Main.Selection;
using CurbRampCreator.Main.Selection.Highlight;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CurbRampCreator.Entities;
using Autodesk.Revit.DB.Architecture;
using CurbRampCreator.CurbRampCreatorView.ViewEntities;
using CurbRampCreator.Main.Creation;

namespace CurbRampCreator.Entities
{
  public class DataFromSelection
  {
    public DataFromSelection()
    {
      firstReference = null;
      secondReference = null;
      isFirstLeft = true;
      points = new List<XYZ>();
      firstParameter = 0.0;
      secondParameter = 0.0;
      firstCurveIndex = 0;
      secondCurveIndex = 0;
      edgeVector = null;
      toCenterVector = null;
      pickedHostSolid = null;
      pickedTargetSolid = null;
      firstRampRunningTangent = null;
      firstRampRunningVector = null;
      secondRampRunningTangent = null;
      secondRampRunningVector = null;
      pickedEdge = null;
      highlightedLoop = null;
      pickedHostElement = null;
      pickedTargetElement = null;

      selectionManager = null;
      levelElevation = 0.0;
      offsetFromLevel = 0.0;
      hostObjectElevation = 0.0;
      directShapeSolidData = null;
      directShapeEntity = null;
    }

    public Reference FirstReference { get => firstReference; set => firstReference = value; }
    public Reference SecondReference { get => secondReference; set => secondReference = value; }
    public bool IsFirstLeft { get => isFirstLeft; set => isFirstLeft = value; }
    /// <summary>
    /// Points[0] - start of first curve
    /// Points[1] - end of first curve
    /// Points[2] - start of second curve
    /// Points[3] - end of second curve
    /// In case of non default cobntour first and secon curves could be used already
    /// </summary>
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
    public Curve PickedEdge { get => pickedEdge; set => pickedEdge = value; }
    public HighlightedLoop HighlightedLoop { get => highlightedLoop; set => highlightedLoop = value; }
    public string PickedHostElement { get => pickedHostElement; set => pickedHostElement = value; }
    public string PickedTargetElement { get => pickedTargetElement; set => pickedTargetElement = value; }
    public Solid PickedHostSolid
    {
      get => pickedHostSolid;
      set
      {
        pickedHostSolid = value;
      }
    }

    public Solid PickedTargetSolid
    {
      get
      {
        return pickedTargetSolid;
      }
      set
      {
        pickedTargetSolid = value;
      }
    }

    public double LevelElevation { get => levelElevation; set => levelElevation = value; }
    public double OffsetFromLevel { get => offsetFromLevel; set => offsetFromLevel = value; }
    public double HostObjectElevation { get => hostObjectElevation; set => hostObjectElevation = value; }
    public EnvRampSolid DirectShapeSolidData { get => directShapeSolidData; set => directShapeSolidData = value; }
    public DirectShape DirectShapeEntity { get => directShapeEntity; set => directShapeEntity = value; }
    public SelectionManager SelectionManager { get => selectionManager; set => selectionManager = value; }

    private Reference firstReference;    //holds first reference data
    private Reference secondReference;    //holds second reference data
    private bool isFirstLeft;         //is first reference the left
    private List<XYZ> points;    //holds the points of both curves
    private double firstParameter;             //first curve tessellated parameter
    private double secondParameter;             //second curve tessellated parameter
    private int firstCurveIndex;          //first curve parameter index in the list of original edge points G+ . . . S+ . . .| . . .E+ . . . C | . . .-S . . . G-
    private int secondCurveIndex;          //second curve parameter index
    private XYZ edgeVector;                //main direction from start to end of the sidewalk / curb (Edge Vector)
    private XYZ toCenterVector;                //direction from start to the middle point of the guid rib (ToCenter Vector)
    private XYZ firstRampRunningTangent;                //direction of the tangent in the edge splittin point of the first ramp
    private XYZ firstRampRunningVector;                //direction of running vector of the first ramp
    private XYZ secondRampRunningTangent;                //direction of the tangent in the edge splittin point of the second ramp
    private XYZ secondRampRunningVector;                //direction of running vector of the second ramp

    private Curve pickedEdge;              //picked sidewalk edge, used only to get unboundsplines, and the tessellation is in api
    private HighlightedLoop highlightedLoop;  //full curveloop, with highlighted edge, used for corner board banning
    private string pickedHostElement;             //the ElementId of the picked Host element
    private string pickedTargetElement;             //the ElementId of the picked Target element

    private Solid pickedHostSolid;     //Autodesk.Revit.DB.Solid of the picked host
    private Solid pickedTargetSolid;   //Autodesk.Revit.DB.Solid of the picked Target
    private double levelElevation;             //Level elevation of the level where the host object is (1)
    private double offsetFromLevel;             //Value of the Offset parameter of the host object (2) in feet
    private double hostObjectElevation;             //Value of Elevation = (1) + (2) 
    private EnvRampSolid directShapeSolidData;
    private DirectShape directShapeEntity;
    private SelectionManager selectionManager;

    /// <summary>
    /// Manual mode needs four points (two per curve), auto mode two; the target solid must be
    /// present exactly when a target is specified, and absent otherwise.
    /// </summary>
    public bool IsDataValid(bool isTargetSpecified, bool isAuto)
    {
      var numberOfPoints = 2;
      if (!isAuto)
        numberOfPoints = 4;
      // A picked target solid with no target specified fails just as a missing one does, so stale
      // target data blocks creation.
      var isTargetValid = ((pickedTargetSolid == null && !isTargetSpecified)
                        || (pickedTargetSolid != null && isTargetSpecified));
      return pickedHostElement != null
        && pickedEdge != null && points.Count == numberOfPoints
        && pickedHostSolid != null && isTargetValid;
    }



    /// <summary>
    /// Takes the first Solid in the element's default geometry and clones it, so later edits to the
    /// document do not change the stored copy; if no solid exists the stored solid is null.
    /// </summary>
    public void GetSolidForTarget(Document doc, Reference targetReference)
    {
      var targetElement = doc.GetElement(targetReference);
      pickedTargetElement = targetElement.Id.ToString();
      var targetSolid = targetElement.get_Geometry(new Options()).FirstOrDefault(g => g is Solid) as Solid;
      pickedTargetSolid = targetSolid != null ? SolidUtils.Clone(targetSolid) : null;
    }

    /// <summary>
    /// Updates all fields from the data holder object
    /// </summary>
    public void UpdateDataFromTemp(TempDataFromSelection tempDataFromSelection)
    {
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
      directShapeSolidData = tempDataFromSelection.EnvRampSolid;
    }

    /// <summary>
    /// Requires DirectShapeSolidData to be set first, by UpdateDataFromTemp or directly; it stays
    /// null from the constructor otherwise.
    /// </summary>
    public void UpdateDirectShapeSolidData(
      Document _doc,
      List<XYZ> points,
      bool isDefaultBox,
      bool isLeftFirst,
      bool isFirstEntry)
    {
      directShapeSolidData.UpdateSolidData(_doc, isDefaultBox, isLeftFirst, isFirstEntry, points);
    }

    /// <summary>
    /// Checks if the picked host is editable with editor
    /// </summary>
    public bool IsHostElementIsEditable(UIApplication uiapp)
    {
      var doc = uiapp.ActiveUIDocument.Document;
      var hostElement = doc.GetElement(ElementId.Parse(PickedHostElement));
      SlabShapeEditor slabEditor = null;
      switch (hostElement)
      {
        case Floor:
          var floorDb = hostElement as Floor;
          slabEditor = floorDb.GetSlabShapeEditor();
          break;
        case Toposolid:
          var toposolidDb = hostElement as Toposolid;
          slabEditor = toposolidDb.GetSlabShapeEditor();
          break;
        case RoofBase:
          var roofDb = hostElement as RoofBase;
          slabEditor = roofDb.GetSlabShapeEditor();
          break;
      }
      return slabEditor != null;
    }

    /// <summary>
    /// A fresh ConformToCurveSetter is bound to this document each time, and the manager is reset,
    /// so any earlier selection state is dropped.
    /// </summary>
    public void SelectionManagerInit(Document doc)
    {
      var conformToCurveSetter = new ConformToCurveSetter();
      conformToCurveSetter.Init(doc);
      selectionManager = new SelectionManager(conformToCurveSetter);
      selectionManager.Reset();
    }

    /// <summary>
    /// PickedEdge is rebuilt from the loop as one combined spline, so it always matches the latest
    /// highlighted loop.
    /// </summary>
    public void UpdateHighlightedLoop(Document doc, Element element, XYZ point)
    {
      highlightedLoop = selectionManager.GetCurrentHighlightedLoop(doc, element, point);
      pickedEdge = highlightedLoop.CombineAllCurvesToSpline();
    }

    /// <summary>
    /// Re-creates the selection manager before looking up the loop, so the loop is read from the
    /// host's current geometry rather than the cached state.
    /// </summary>
    public void UpdateHighlightedLoopWithNewGeometry(
        Document doc,
        XYZ sideFlareOnEdge)
    {
      var element = doc.GetElement(ElementId.Parse(PickedHostElement));
      SelectionManagerInit(doc);
      UpdateHighlightedLoop(doc, element, sideFlareOnEdge);
    }

    /// <summary>
    /// Checks if the elevation can be set for the picked host
    /// </summary>
    public bool CheckIfCanSetElevationForCurrentHostObject(
      UIApplication uiapp,
      RampPoints rampPoints)
    {
      var doc = uiapp.ActiveUIDocument.Document;
      var hostElement = doc.GetElement(ElementId.Parse(PickedHostElement));
      var canSetElevation = true;
      //Only for Toposolid, Floor or RoofBase
      if (hostElement is HostObject hostObject)
      {
        CompoundStructure cs = null;
        switch (hostElement)
        {
          case Floor floorDb:
            cs = floorDb.FloorType.GetCompoundStructure();
            // A VariableLayerIndex of -1 means no variable-thickness layer, so no elevation limit
            // applies.
            if (cs.VariableLayerIndex > -1)
            {
              Parameter elevationParameterDb = hostElement.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
              // A null display string means the parameter has no value to compare against, so the
              // check is skipped.
              if (elevationParameterDb.AsValueString() != null)
              {
                var elevationValue = (doc.GetElement(floorDb.LevelId) as Level).ProjectElevation + elevationParameterDb.AsDouble();
                // Example: with a host elevation of 10.0 ft, a left bottom start of 9.5 ft forbids
                // setting the elevation even when the right side is at 10.2 ft.
                if (rampPoints.LeftSide.StartingPointBot.Z < elevationValue
                  || rampPoints.RightSide.StartingPointBot.Z < elevationValue)
                  canSetElevation = false;
              }
            }
            break;

          case Toposolid toposolidDb:
            var type = doc.GetElement(toposolidDb.GetTypeId()) as ToposolidType;
            cs = type.GetCompoundStructure();
            if (cs.VariableLayerIndex > -1)
            {
              Parameter elevationParameterDb = hostElement.get_Parameter(BuiltInParameter.TOPOSOLID_HEIGHTABOVELEVEL_PARAM);
              if (elevationParameterDb.AsValueString() != null)
              {
                var elevationValue = (doc.GetElement(toposolidDb.LevelId) as Level).ProjectElevation + elevationParameterDb.AsDouble();
                if (rampPoints.LeftSide.StartingPointBot.Z < elevationValue
                  || rampPoints.RightSide.StartingPointBot.Z < elevationValue)
                  canSetElevation = false;
              }
            }
            break;

          case RoofBase roofBaseDb:
            cs = roofBaseDb.RoofType.GetCompoundStructure();
            // Roofs are compared by level elevation plus the level offset, because the same sum is
            // used as the roof's elevation in InitData.
            if (cs.VariableLayerIndex > -1)
            {
              var levelId = roofBaseDb.LevelId;
              var levelDb = doc.GetElement(levelId) as Level;
              var levelElevation = levelDb.ProjectElevation;

              Parameter offsetParameterDb = hostElement.get_Parameter(BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM);
              if (offsetParameterDb.AsValueString() != null)
              {
                var offsetFromLevel = offsetParameterDb.AsDouble();
                var elevationValue = levelElevation + offsetFromLevel;
                if (rampPoints.LeftSide.StartingPointBot.Z < elevationValue
                  || rampPoints.RightSide.StartingPointBot.Z < elevationValue)
                  canSetElevation = false;
              }
            }
            break;
        }
      }
      return canSetElevation;
    }

    /// <summary>
    /// Level and offset are reset to zero before reading, so a missing offset value leaves
    /// OffsetFromLevel at 0; HostObjectElevation is then left unchanged from its previous value,
    /// not recomputed.
    /// </summary>
    public void InitData(UIApplication uiapp)
    {
      var doc = uiapp.ActiveUIDocument.Document;
      var hostElement = doc.GetElement(ElementId.Parse(PickedHostElement));
      if (hostElement is HostObject)
      {
        LevelElevation = 0.0;
        OffsetFromLevel = 0.0;
        switch (hostElement)
        {
          case Floor floorDb:
            var levelIdFloor = floorDb.LevelId;
            var levelDbFloor = doc.GetElement(levelIdFloor) as Level;
            // ProjectElevation is measured from the project origin, so HostObjectElevation is in
            // project coordinates. Example: a level at 12.0 ft with a 0.5 ft offset gives 12.5 ft.
            LevelElevation = levelDbFloor.ProjectElevation;
            var offsetParameterFloorDb = hostElement.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
            if (offsetParameterFloorDb.AsValueString() != null)
            {
              OffsetFromLevel = offsetParameterFloorDb.AsDouble();
              HostObjectElevation = LevelElevation + OffsetFromLevel;
            }

            break;

          case Toposolid toposolidDb:
            var levelIdToposolid = toposolidDb.LevelId;
            var levelDbToposolid = doc.GetElement(levelIdToposolid) as Level;
            LevelElevation = levelDbToposolid.ProjectElevation;
            var offsetParameterToposolidDb = hostElement.get_Parameter(BuiltInParameter.TOPOSOLID_HEIGHTABOVELEVEL_PARAM);
            if (offsetParameterToposolidDb.AsValueString() != null)
            {
              OffsetFromLevel = offsetParameterToposolidDb.AsDouble();
              HostObjectElevation = LevelElevation + OffsetFromLevel;
            }
            break;

          case RoofBase roofBaseDb:
            var levelId = roofBaseDb.LevelId;
            var levelDb = doc.GetElement(levelId) as Level;
            LevelElevation = levelDb.ProjectElevation;
            var offsetParameterDb = hostElement.get_Parameter(BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM);
            if (offsetParameterDb.AsValueString() != null)
            {
              OffsetFromLevel = offsetParameterDb.AsDouble();
              HostObjectElevation = LevelElevation + OffsetFromLevel;
            }
            break;
        }
      }
    }
  }
}
