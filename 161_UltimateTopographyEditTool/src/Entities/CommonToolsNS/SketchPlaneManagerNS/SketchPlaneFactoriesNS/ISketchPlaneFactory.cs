/*
 * A work plane source that is activated at an elevation, reset or hidden, can override and reset
 * view settings, and reports its state through IsActivated.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.SketchPlaneFactoriesNS
{
    public interface ISketchPlaneFactory
    {
        void Activate(double elevation);

        void Reset();

        void OverrideSettingsForWorkPlane();

        void Hide();

        void ResetViewSettings();

        bool IsActivated { get; }
    }
}
