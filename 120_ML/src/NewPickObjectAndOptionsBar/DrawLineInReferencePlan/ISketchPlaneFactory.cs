namespace ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan
{
    /// <summary>
    /// Управление рабочей плоскостью для рисования линий
    /// </summary>
    public interface ISketchPlaneFactory
    {
        /// <summary>
        /// Nothing here returns a plane; members act on implementation state.
        /// </summary>
        void Activate(bool maxElevationNeeded);
        void Reset();
        void OverrideSettingsForWorkPlane();
        void Hide();
        void ResetViewSettings();
        bool IsActivated { get; }
    }
}
