/*
 * Prepares a Revit toposolid for finishing in two phases that share instance state. Prepare first
 * switches the element to the reference surface type and reapplies level and offset inside one
 * transaction. It then shifts every point's elevation by the difference between the base elevation
 * and the current elevation. The document, the toposolid and the reference type id are stored as
 * fields, so SetFinalProperties must be called on the same instance after Prepare.
 * SetFinalProperties applies the remaining properties and deletes the reference type.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ToposolidFinishPreparerNS;

internal class ToposolidFinishPreparer : IToposolidFinishPreparer
{
    private readonly IPropertiesManager _propertiesManager;
    private readonly IToposolidFailurePreProcessor _toposolidFailurePreProcessor;
    private readonly ITopoPointsFactory _topoPointsFactory;

    /// <summary>
    /// Set by Prepare and read by SetFinalProperties, which deletes this type.
    /// </summary>
    private ElementId _referenceTypeId;
    private Document _doc;
    private Toposolid _toposolid;

    public ToposolidFinishPreparer(IPropertiesManager propertiesManager, IToposolidFailurePreProcessor toposolidFailurePreProcessor, ITopoPointsFactory topoPointsFactory)
    {
        _propertiesManager = propertiesManager;
        _toposolidFailurePreProcessor = toposolidFailurePreProcessor;
        _topoPointsFactory = topoPointsFactory;
    }


    public void Prepare(ITopoElement topoosolidElem, ReferenceGeometry referenceGeometry)
    {
        Initialise(topoosolidElem);

        var toposolid = _doc.GetElement(topoosolidElem.Id) as Toposolid;

        var toposolidPropertiesBase = _propertiesManager.GetCurrentProperties();

        ResetTypeLevelAndOffset(toposolid, toposolidPropertiesBase);
        // Runs after the type and level reset, outside that transaction.
        ChangePointsElevation(toposolidPropertiesBase, topoosolidElem);

        _toposolid = toposolid;
    }

    private void Initialise(ITopoElement topoosolidElem)
    {
        _doc = topoosolidElem.Document;
    }

    private void ChangePointsElevation(ToposolidPropertiesBase toposolidPropertiesBase, ITopoElement topoosolidElem)
    {
        var cpBaseElevation = toposolidPropertiesBase.GetCurrentElevation();
        var baseElevation = toposolidPropertiesBase.BaseElevation;

        // With a base elevation of 10 and a current elevation of 7, the offset is 3, so a point at
        // Z 4 moves to 7.
        var pointsOffset = baseElevation - cpBaseElevation;

        // When the two elevations are equal, the points are left untouched.
        if (Math.Abs(pointsOffset) < double.Epsilon) return;

        var toposolidPosints = topoosolidElem.GetPoints().Select(s => _topoPointsFactory.GetTopoPoint(_doc, s, false)).ToList();

        // Holds one new elevation per point, in the same order as the points list.
        var pointsElevationToApply= toposolidPosints.Select(s => s.XYZPoint.Z + pointsOffset).ToList();

        topoosolidElem.ChangePointsElevation(toposolidPosints, pointsElevationToApply);
    }

    private void ResetTypeLevelAndOffset(Toposolid toposolid, ToposolidPropertiesBase toposolidPropertiesBase)
    {
        using var transaction = new Transaction(_doc, "ett_createToposolidOut");

        // Attaches the failure preprocessor before Start, so that it covers the type change and
        // the level reset.
        _toposolidFailurePreProcessor.Set(transaction);

        transaction.Start();

        _referenceTypeId = _propertiesManager.GetReferenceSurfaceTypeId();

        toposolid.ChangeTypeId(_propertiesManager.GetReferenceSurfaceTypeId());

        toposolidPropertiesBase.SetLevelAndOffset(toposolid);

        transaction.Commit();
    }

    public void SetFinalProperties()
    {
        _propertiesManager.SetPropertiesExceptLevelAndOffset(_toposolid);
        // Removes the reference type only after the final properties have been applied to the
        // toposolid.
        _doc.Delete(_referenceTypeId);
    }
}
