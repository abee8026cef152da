/*
 * Prepares a Toposolid for finishing in two phases. Prepare looks the element up in its document,
 * switches it to the reference surface type and applies the current level and offset in one
 * transaction, then shifts its points to the configured base elevation. Prepare stores the
 * document, toposolid and reference type id, and SetFinalProperties reads them, so Prepare must
 * run first.
 */
using Autodesk.Revit.DB;
using System;
using System.Linq;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ToposolidFinishPreparerNS
{
	internal class ToposolidFinishPreparer : IToposolidFinishPreparer
    {
		private readonly IPropertiesManager _propertiesManager;
		private readonly IToposolidFailurePreProcessor _toposolidFailurePreProcessor;
		private readonly ITopoPointsFactory _topoPointsFactory;

        /// <summary>
        /// Recorded during Prepare so SetFinalProperties can delete this type afterwards.
        /// </summary>
        private ElementId _referenceTypeId;
        private Document _doc;
		private Toposolid _toposolid;

		public ToposolidFinishPreparer(IPropertiesManager propertiesManager, IToposolidFailurePreProcessor toposolidFailurePreProcessor, ITopoPointsFactory topoPointsFactory) =>
			(_propertiesManager, _toposolidFailurePreProcessor, _topoPointsFactory) = (propertiesManager, toposolidFailurePreProcessor, topoPointsFactory);

		public void Prepare(ITopoElement topoosolidElem, ReferenceGeometry referenceGeometry)
        {
			Initialise(topoosolidElem);

			var toposolid = _doc.GetElement(topoosolidElem.Id) as Toposolid;
			_toposolid = toposolid;

			var properties = _propertiesManager.GetCurrentProperties();

			ResetTypeLevelAndOffset(toposolid, properties);

			ChangePointsElevation(properties, topoosolidElem);
		}

		private void Initialise(ITopoElement topoosolidElem) =>
			_doc = topoosolidElem.Document;

		private void ChangePointsElevation(ToposolidPropertiesBase toposolidPropertiesBase, ITopoElement topoosolidElem)
		{
			double pointsOffset;
			var pointsElevation = toposolidPropertiesBase.BaseElevation;

			double currentElevation = toposolidPropertiesBase.GetCurrentElevation();

			pointsOffset = pointsElevation - currentElevation;

			// Offsets smaller than 1e-9 count as zero, so no points are moved.
			if(Math.Abs(pointsOffset) < 1e-9)
				return;

			var points = topoosolidElem.GetPoints().Select(s => _topoPointsFactory.GetTopoPoint(_doc, s, true)).ToList();

			// New Z is the old Z plus the offset: with base 12 and current 10, the offset is 2, so
			// a point at Z 5 moves to 7.
			var pointsZ = points.Select(s => s.XYZPoint.Z + pointsOffset).ToList();

			topoosolidElem.ChangePointsElevation(points, pointsZ);
		}

		private void ResetTypeLevelAndOffset(Toposolid toposolid, ToposolidPropertiesBase toposolidPropertiesBase)
		{
			using var transaction = new Transaction(_doc);
			// The failure preprocessor is attached before Start so that failures raised in this
			// transaction go through it.
			_toposolidFailurePreProcessor.Set(transaction);

			transaction.Start("TopoEditor - IToposolidFinishPreparer");

			_referenceTypeId = _propertiesManager.GetReferenceSurfaceTypeId();
			toposolid.ChangeTypeId(_propertiesManager.GetReferenceSurfaceTypeId());

			toposolidPropertiesBase.SetLevelAndOffset(toposolid);

			transaction.Commit();
		}

		public void SetFinalProperties()
		{
			_propertiesManager.SetPropertiesExceptLevelAndOffset(_toposolid);
			// Deletion needs an open transaction, and this method does not start one, so the
			// caller must have one open.
			_doc.Delete(_referenceTypeId);
		}
	}
}
