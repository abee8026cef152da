/*
 * Reads and writes the per-tool initial settings of a Revit document by passing the work to seven
 * tool-specific managers received through the constructor. GetInitialSettings asks each manager
 * for its part and assembles an InitialSettings bundle. SaveInitialSettings hands each part of a
 * bundle back to the matching manager. The class keeps no state beyond the injected managers, and
 * each private Get and Save helper forwards one call. When the slope-path or split-line manager
 * finds nothing stored, its GetDefault value ends up in the bundle.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddLine;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddPoints;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromFace;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.PointsSelection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SlopePath;
using FromEdgeInitialSettings = UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromEdge.FromEdgeInitialSettings;
using IFromEdgeInitialSettingsManager = UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromEdge.IFromEdgeInitialSettingsManager;
using SplitLineInitialSettings = UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SplitLine.SplitLineInitialSettings;
using ISplitLineInitialSettingsManager = UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SplitLine.ISplitLineInitialSettingsManager;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS
{
    internal class InitialSettingsManager : IInitialSettingsManager
    {
        /// <summary>
        /// The managers are set once in the constructor and never replaced. None is checked for
        /// null, so a null one only surfaces when its Get or Save is called.
        /// </summary>
        private readonly IAddLineInitialSettingsManager _addLineInitialSettingsManager;
        private readonly IFromEdgeInitialSettingsManager _fromEdgeInitialSettingsManager;
        private readonly IFromFaceInitialSettingsManager _fromFaceInitialSettingsManager;
        private readonly ISplitLineInitialSettingsManager _splitLineInitialSettingsManager;
        private readonly ISlopePathInitialSettingsManager _slopePathInitialSettingsManager;
        private readonly IAddPointsInitialSettingsManager _addPointsInitialSettingsManager;
        private readonly IPointsSelectionInitialSettingsManager _pointsSelectionInitialSettingsManager;

        public InitialSettingsManager(ISlopePathInitialSettingsManager slopePathInitialSettingsManager,
            IAddPointsInitialSettingsManager addPointsInitialSettingsManager,
            IPointsSelectionInitialSettingsManager pointsSelectionInitialSettingsManager,
            IAddLineInitialSettingsManager addLineInitialSettingsManager,
            IFromEdgeInitialSettingsManager fromEdgeInitialSettingsManager,
            IFromFaceInitialSettingsManager fromFaceInitialSettingsManager,
            ISplitLineInitialSettingsManager splitLineInitialSettingsManager)
        {
            _slopePathInitialSettingsManager = slopePathInitialSettingsManager;
            _addPointsInitialSettingsManager = addPointsInitialSettingsManager;
            _pointsSelectionInitialSettingsManager = pointsSelectionInitialSettingsManager;
            _addLineInitialSettingsManager = addLineInitialSettingsManager;
            _fromEdgeInitialSettingsManager = fromEdgeInitialSettingsManager;
            _fromFaceInitialSettingsManager = fromFaceInitialSettingsManager;
            _splitLineInitialSettingsManager = splitLineInitialSettingsManager;
        }

        /// <summary>
        /// Each tool's settings are read independently from the same document, in the order of the
        /// initializer. If one manager throws, no bundle is returned, so the caller gets either
        /// every part or an exception.
        /// </summary>
        public InitialSettings GetInitialSettings(Document document)
        {
            return new InitialSettings
            {
                SlopePathInitialSettings = GetSlopePathInitialSettings(document),
                AddPointsInitialSettings = GetAddPointsInitialSettings(document),
                PointsSelectionInitialSettings = GetPointsSelectionInitialSettind(document),
                AddLineInitialSettings = GetAddLineInitialSettings(document),
                FromEdgeInitialSettings = GetFromEdgeInitialSettings(document),
                FromFaceInitialSettings = GetFromFaceInitialSettings(document),
                SplitLineInitialSettings = GetSplitLineInitialSettings(document)
            };
        }

        private SplitLineInitialSettings GetSplitLineInitialSettings(Document document)
        {
            // When nothing is stored for the split-line tool, this returns
            // SplitLineInitialSettings.GetDefault(), not null.
            return _splitLineInitialSettingsManager.Get(document);
        }

        private FromFaceInitialSettings GetFromFaceInitialSettings(Document document)
        {
            return _fromFaceInitialSettingsManager.Get(document);
        }

        private FromEdgeInitialSettings GetFromEdgeInitialSettings(Document document)
        {
            return _fromEdgeInitialSettingsManager.Get(document);
        }

        private AddLineInitialSettings GetAddLineInitialSettings(Document document)
        {
            return _addLineInitialSettingsManager.Get(document);
        }

        private PointsSelectionInitialSettings GetPointsSelectionInitialSettind(Document document)
        {
            return _pointsSelectionInitialSettingsManager.Get(document);
        }

        private AddPointsInitialSettings GetAddPointsInitialSettings(Document document)
        {
            return _addPointsInitialSettingsManager.Get(document);
        }

        /// <summary>
        /// The slope-path manager exposes GetSlopePathInitialSettings rather than Get, so this
        /// helper differs from its siblings. That manager reads through a new
        /// SlopePathInitialSettingsStorage on each call.
        /// </summary>
        private SlopePathInitialSettings GetSlopePathInitialSettings(Document document)
        {
            return _slopePathInitialSettingsManager.GetSlopePathInitialSettings(document);
        }

        /// <summary>
        /// Saves the parts one by one in a fixed order, each through its own manager. Nothing rolls
        /// back earlier parts if a later Save throws. The slope-path and split-line stores create
        /// DataStorage elements and set entities on them, which Revit allows only inside an open
        /// transaction, so callers must start one first.
        /// </summary>
        public void SaveInitialSettings(Document document, InitialSettings initialSettings)
        {
            SaveSlopePathInitialSettings(document, initialSettings);
            SaveAddPointsInitialSettings(document, initialSettings);
            SavePointsSelectionInitialSettings(document, initialSettings);
            SaveAddLineInitialSetings(document, initialSettings);
            SaveFromEdgeInitialSettings(document, initialSettings);
            SaceFromFaceInitialSettings(document, initialSettings);
            SaveSplitLineInitialSettings(document, initialSettings);
        }

        /// <summary>
        /// The split-line manager serializes the value without a null check, so
        /// initialSettings.SplitLineInitialSettings must be non-null here.
        /// </summary>
        private void SaveSplitLineInitialSettings(Document document, InitialSettings initialSettings)
        {
            _splitLineInitialSettingsManager.Save(document, initialSettings.SplitLineInitialSettings);
        }

        private void SaceFromFaceInitialSettings(Document document, InitialSettings initialSettings)
        {
            _fromFaceInitialSettingsManager.Save(document, initialSettings.FromFaceInitialSettings);
        }

        private void SaveFromEdgeInitialSettings(Document document, InitialSettings initialSettings)
        {
            _fromEdgeInitialSettingsManager.Save(document, initialSettings.FromEdgeInitialSettings);
        }

        private void SaveAddLineInitialSetings(Document document, InitialSettings initialSettings)
        {
            _addLineInitialSettingsManager.Save(document, initialSettings.AddLineInitialSettings);
        }

        private void SavePointsSelectionInitialSettings(Document document, InitialSettings initialSettings)
        {
            _pointsSelectionInitialSettingsManager.Save(document, initialSettings.PointsSelectionInitialSettings);
        }

        private void SaveAddPointsInitialSettings(Document document, InitialSettings initialSettings)
        {
            _addPointsInitialSettingsManager.Save(document, initialSettings.AddPointsInitialSettings);
        }

        /// <summary>
        /// A null SlopePathInitialSettings is accepted: the slope-path manager returns without
        /// writing, which leaves any value stored earlier in place.
        /// </summary>
        private void SaveSlopePathInitialSettings(Document document, InitialSettings initialSettings)
        {
            _slopePathInitialSettingsManager.Save(document, initialSettings.SlopePathInitialSettings);
        }
    }
}
