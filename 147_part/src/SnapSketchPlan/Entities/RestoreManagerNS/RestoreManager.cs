using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SnapSketchPlan.Common;
using SnapSketchPlan.Entities.MultilangManagerNS;

namespace SnapSketchPlan.Entities.RestoreManagerNS
{
    /// <summary>
    /// Puts the view's former sketch plane back once the posted model line command is over: Raise
    /// queues MidEventHandler, which queues the restore in turn (MidEvent), so the restore runs on a
    /// later pass of the host's queue than the posted command.
    /// </summary>
    internal sealed class RestoreManager : IRestoreManager
    {
        private readonly ILocalizationService _multiLangManager;
        private readonly IOptionsDialogHost _optionsDialogHost;
        private double? _savedElevation;
        private View _view;
        private SketchPlane _oldSketchPlane;
        private ExternalEvent _midEvent;

        public RestoreManager(ILocalizationService multiLangManager, IOptionsDialogHost optionsDialogHost)
        {
            _multiLangManager = multiLangManager;
            _optionsDialogHost = optionsDialogHost;
        }

        public void SetElevation(double elevation)
        {
            _savedElevation = elevation;
        }

        public double? GetSavedElevationAnnReset()
        {
            var elevation = _savedElevation;
            _savedElevation = null;
            return elevation;
        }

        public void Create(View view, SketchPlane oldSketchPlane)
        {
            _view = view;
            _oldSketchPlane = oldSketchPlane;
        }

        public void Raise()
        {
            _midEvent ??= ExternalEvent.Create(new MidEventHandler());
            _midEvent.Raise();
        }

        /// <summary>
        /// The work plane is hidden again only when the view did not show it before the snap; the
        /// panel closes with the restore.
        /// </summary>
        public void Restore()
        {
            if (_view is null)
                return;

            using (var tr = new Transaction(_view.Document))
            {
                tr.Start(_multiLangManager.Translate2(MultiLangKey.TransactRestoreWorkPlaneText));
                _view.SketchPlane = _oldSketchPlane;
                if (!CurrentState.IsWorkPlaneVisible)
                    _view.HideActiveWorkPlane();
                tr.Commit();
            }

            _view = null;
            _oldSketchPlane = null;
            _optionsDialogHost.Deactivate();
        }
    }
}
