/*
 * Cross-line launcher for setting elevations. When the user draws a plane, ProcessCrossLine runs
 * inside the base updater's Execute and finds every isogypsum the plane crosses. For each crossed
 * curve it sets elevations on the whole connected chain, handling each chain once. If the document
 * options enable check elevations, it regenerates the document and adds text notes at the
 * crossing. The name, description, GUID and repost command id that the base class needs come from
 * the text constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ML.Entities;
using ML.Entities.CrossLine;
using ML.Entities.ElementChain;
using ML.Entities.Elevations;
using ML.Entities.IsogypsumNotes;
using ML.Utils.Extensions;

namespace ML.Services.Implementation
{
    public class RevitIsogypsumCrossLineSetElevationLauncher : RevitCrossLineLauncher, IIsogypsumsCrossLineSetElevationLauncher
    {
        private readonly IIsogypsumElevationControl _isogypsumElevationControl;
        private readonly IChainElementsCollector _chainElementsCollector;
        private readonly ICrossLineIntersectionCollector _crossLineIntersectionCollector;
        private readonly IIsogypsumsCrosslineTextNotesBuilder _crosslineTextNotesBuilder;
        private readonly IIsogypsumToolsOptionsStorage _optionsStorage;
        public RevitIsogypsumCrossLineSetElevationLauncher(IIsogypsumElevationControl isogypsumElevationControl, 
            IChainElementsCollector chainElementsCollector, 
            ICrossLineIntersectionCollector crossLineIntersectionCollector, 
            IIsogypsumsCrosslineTextNotesBuilder crosslineTextNotesBuilder, 
            IIsogypsumToolsOptionsStorage optionsStorage)
        {
            _isogypsumElevationControl = isogypsumElevationControl;
            _chainElementsCollector = chainElementsCollector;
            _crossLineIntersectionCollector = crossLineIntersectionCollector;
            _crosslineTextNotesBuilder = crosslineTextNotesBuilder;
            _optionsStorage = optionsStorage;
        }

        /// <inheritdoc />
        public override string GetUpdaterName()
        {
            // The name, description and GUID that the base class uses to build and register the
            // updater.
            return RevitIsogypsumsModLinesSetElevation_TextConstants.RevitIsogypsumElevationTagsClass_ModName;
        }

        public override string GetAdditionalInformation()
        {
            return RevitIsogypsumsModLinesSetElevation_TextConstants.RevitIsogypsumElevationTagsClass_AddInf;
        }

        protected override Guid GetUpdaterGuid()
        {
            return new Guid(RevitIsogypsumsModLinesSetElevation_TextConstants.RevitIsogypsumElevationTagsClass_Guid);
        }

        protected override string GetCommandId()
        {
            // The base Execute posts this command again after each processed plane, so the tool
            // stays active.
            return RevitIsogypsumsModLinesSetElevation_TextConstants.ID_RIBBON_SET_ELEVATION;
        }

        protected override void ProcessCrossLine(ReferencePlane crossLine)
        {
            // The crossings are listed once, and the loop below then filters them.
            var crossLines = _crossLineIntersectionCollector.FindIsogypsums(crossLine).ToList();
            // Prevents a chain that the plane crosses several times from being set more than once.
            // The lazy Where sees ids added earlier in the same loop.
            var newIsogypsumIds = new HashSet<ElementId>();
            var doc = crossLine.Document;
            // The active view stands in for a UI view, because the updater gets only the document.
            var view = doc.ActiveView;
            foreach (var crossLineItem in crossLines.Where(w => !w.Isogypsum.IsUnmovable() 
                         && !newIsogypsumIds.Contains(w.Isogypsum.Id)))
            {
                var elements = _chainElementsCollector.FindChainedElements(crossLineItem.Isogypsum).ToList();
                var modelLines = elements.Select(doc.GetElement).Cast<ModelCurve>();
                // All curves of the chain receive elevations in a single call.
                _isogypsumElevationControl.SetElevations(view, modelLines);
                foreach (var elementId in elements)
                    newIsogypsumIds.Add(elementId);
            }
            var options = _optionsStorage.LoadOptions(doc);
            if (!options.CreateCheckElevations)
                return;
            // Regenerates the document so that the note builder reads geometry that already
            // reflects the new elevations.
            doc.Regenerate();
            _crosslineTextNotesBuilder.CreateIsogypsumCrosslineTextNotes(crossLine);
        }
    }
}
