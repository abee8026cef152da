/*
 * Gathers and stores the startup settings of seven tool modes in a Revit document by handing each
 * mode to its own manager. GetInitialSettings calls the read method of every manager passed in and
 * packs the seven results into one InitialSettings object. SaveInitialSettings takes such an
 * object apart and gives each part back to the matching manager's Save. The same Document is
 * passed to every call, so settings are read and written per document. Reading and saving both
 * follow the same order: slope path, add points, points selection, add line, from edge, from face,
 * split line.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddLine;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddPoints;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromEdge;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromFace;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.PointsSelection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SlopePath;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SplitLine;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS
{
    internal class InitialSettingsManager : IInitialSettingsManager
    {
        /// <summary>
        /// Each field holds the manager for one tool mode, and the class keeps no other state, so
        /// the document is supplied on every call.
        /// </summary>
        private readonly AddLine.IAddLineInitialSettingsManager _addLineInitialSettingsManager;
        private readonly IFromEdgeInitialSettingsManager _fromEdgeInitialSettingsManager;
        private readonly IFromFaceInitialSettingsManager _fromFaceInitialSettingsManager;
        private readonly ISplitLineInitialSettingsManager _splitLineInitialSettingsManager;
        private readonly ISlopePathInitialSettingsManager _slopePathInitialSettingsManager;
        private readonly IAddPointsInitialSettingsManager _addPointsInitialSettingsManager;
        private readonly IPointsSelectionInitialSettingsManager _pointsSelectionInitialSettingsManager;

        /// <summary>
        /// The parameter order differs from the field order, and each argument goes to the field of
        /// the same type, so any wiring that passes arguments by position must follow this
        /// parameter list.
        /// </summary>
        public InitialSettingsManager(ISlopePathInitialSettingsManager slopePathInitialSettingsManager, IAddPointsInitialSettingsManager addPointsInitialSettingsManager, IPointsSelectionInitialSettingsManager pointsSelectionInitialSettingsManager, AddLine.IAddLineInitialSettingsManager addLineInitialSettingsManager, IFromEdgeInitialSettingsManager fromEdgeInitialSettingsManager, IFromFaceInitialSettingsManager fromFaceInitialSettingsManager, ISplitLineInitialSettingsManager splitLineInitialSettingsManager)
        {
            _slopePathInitialSettingsManager = slopePathInitialSettingsManager;
            _addPointsInitialSettingsManager = addPointsInitialSettingsManager;
            _pointsSelectionInitialSettingsManager = pointsSelectionInitialSettingsManager;
            _addLineInitialSettingsManager = addLineInitialSettingsManager;
            _fromEdgeInitialSettingsManager = fromEdgeInitialSettingsManager;
            _fromFaceInitialSettingsManager = fromFaceInitialSettingsManager;
            _splitLineInitialSettingsManager = splitLineInitialSettingsManager;
        }

        public InitialSettings GetInitialSettings(Document document)
        {
            // Every part is read from the same document in turn. With the slope path and split
            // line managers shown here, missing or invalid stored data comes back as that part's
            // GetDefault values rather than null.
            var initialSettings = new InitialSettings
            {
                SlopePathInitialSettings = GetSlopePathInitialSettings(document),
                AddPointsInitialSettings = GetAddPointsInitialSettings(document),
                PointsSelectionInitialSettings = GetPointsSelectionInitialSettind(document),
                AddLineInitialSettings = GetAddLineInitialSettings(document),
                FromEdgeInitialSettings = GetFromEdgeInitialSettings(document),
                FromFaceInitialSettings = GetFromFaceInitialSettings(document),
                SplitLineInitialSettings = GetSplitLineInitialSettings(document),
            };
            return initialSettings;
        }

        /// <summary>
        /// Each private helper below only forwards to one manager, so GetInitialSettings and
        /// SaveInitialSettings stay a list of one call per part.
        /// </summary>
        private SplitLineInitialSettings GetSplitLineInitialSettings(Document document)
        {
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

        private SlopePathInitialSettings GetSlopePathInitialSettings(Document document)
        {
            // The slope path manager names its read method GetSlopePathInitialSettings, while the
            // other managers use Get.
            return _slopePathInitialSettingsManager.GetSlopePathInitialSettings(document);
        }

        /// <summary>
        /// Writes every part of initialSettings back to document, passing each part on as it is; of
        /// the shown managers only the slope path one skips a null part. The storage classes create
        /// DataStorage elements and set entities, so the caller must have an open transaction on
        /// document.
        /// </summary>
        public void SaveInitialSettings(Document document, InitialSettings initialSettings)
        {
            // Each save runs on its own: if one throws, the later ones do not run, and the parts
            // already written stay changed unless the caller's transaction is rolled back.
            SaveSlopePathInitialSettings(document, initialSettings);
            SaveAddPointsInitialSettings(document, initialSettings);
            SavePointsSelectionInitialSettings(document, initialSettings);
            SaveAddLineInitialSetings(document, initialSettings);
            SaveFromEdgeInitialSettings(document, initialSettings);
            SaceFromFaceInitialSettings(document, initialSettings);
            SaveSplitLineInitialSettings(document, initialSettings);
        }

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

        private void SaveSlopePathInitialSettings(Document document, InitialSettings initialSettings)
        {
            _slopePathInitialSettingsManager.Save(document, initialSettings.SlopePathInitialSettings);
        }
    }
}
