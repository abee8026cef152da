namespace SoftscapeArea.VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS
{
    /// <summary>
    /// The work plane a sketch is drawn on in one view (SketchPlaneController in 3D views,
    /// PlanSketchFactory in plans): activated once per view by SketchPlaneCoordinator, reset when the
    /// sketch ends.
    /// </summary>
    internal interface ISketchPlaneFactory
    {
        bool IsActivated { get; }

        void Activate(bool updateSketchPlane);

        void Reset();

        void OverrideSettingsForWorkPlane();

        void Hide();

        void ResetViewSettings();
    }
}
