/*
 * Contract for a sketch-plane factory that can be activated, reset, hidden, and have its view
 * settings restored.
 */
namespace VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS
{
    public interface ISketchPlaneFactory
    {
        void Activate();
        void Reset();
        bool IsActivated { get; }
        void OverrideSettingsForWorkPlane();
        void Hide();
        void ResetViewSettings();
    }
}
