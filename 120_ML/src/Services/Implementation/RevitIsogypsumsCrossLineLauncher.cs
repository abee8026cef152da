/*
 * Cross-line launcher that only adds notes. Once the base updater catches a drawn reference plane,
 * ProcessCrossLine asks the text notes builder to create notes for the isogypsums that the plane
 * crosses. Elevations are not changed. The name, description, GUID and repost command id that the
 * base class needs come from the text constants.
 */
using System;
using Autodesk.Revit.DB;
using ML.Entities;
using ML.Entities.CrossLine;
using ML.Entities.IsogypsumNotes;

namespace ML.Services.Implementation
{
    /// <inheritdoc />
    public class RevitIsogypsumsCrossLineLauncher : RevitCrossLineLauncher, IIsogypsumsCrossLineLauncher
    {
        private readonly IIsogypsumsCrosslineTextNotesBuilder _crosslineTextNotesBuilder;

        /// <inheritdoc />
        public RevitIsogypsumsCrossLineLauncher(
            IIsogypsumsCrosslineTextNotesBuilder crosslineTextNotesBuilder)
        {
            _crosslineTextNotesBuilder = crosslineTextNotesBuilder;
        }

        #region Overrides of RevitCrossLineLauncher

        /// <inheritdoc />
        protected override void ProcessCrossLine(ReferencePlane crossLine)
        {
            // This builder overload takes only the plane and works out the crossings on its own.
            _crosslineTextNotesBuilder.CreateIsogypsumCrosslineTextNotes(crossLine);
        }
        #endregion

        #region Implementation of IUpdater

        /// <inheritdoc />
        public override string GetUpdaterName()
        {
            return RevitIsogypsumsCrossLine_TextConstants.RevitIsogypsumElevationCrossLineClass_ModName;
        }

        /// <inheritdoc />
        public override string GetAdditionalInformation()
        {
            return RevitIsogypsumsCrossLine_TextConstants.RevitIsogypsumElevationCrossLineClass_AddInf;
        }

        /// <inheritdoc />
        protected override Guid GetUpdaterGuid()
        {
            return new Guid(RevitIsogypsumsCrossLine_TextConstants.RevitIsogypsumElevationCrossLineClass_Guid);
        }

        /// <inheritdoc />
        protected override string GetCommandId()
        {
            // Posted again by the base class after each plane, so the user can draw the next one.
            return RevitIsogypsumsCrossLine_TextConstants.ID_RIBBON_CROSSLINE;
        }
        #endregion
    }
}
