using Autodesk.Revit.DB;

namespace SnapSketchPlan.Entities.RestoreManagerNS
{
    /// <summary>
    /// Keeps what the snap changes so that it can be put back: the view's former sketch plane, and
    /// an elevation typed in the panel for the next snap.
    /// </summary>
    internal interface IRestoreManager
    {
        void SetElevation(double elevation);

        double? GetSavedElevationAnnReset();

        void Create(View view, SketchPlane oldSketchPlane);

        void Raise();

        void Restore();
    }
}
