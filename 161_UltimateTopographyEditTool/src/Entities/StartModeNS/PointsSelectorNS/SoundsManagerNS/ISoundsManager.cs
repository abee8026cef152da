/*
 * Sound controls: Mute, UnMute, and setting the default alarm sound from a string path.
 */
namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.SoundsManagerNS
{
    internal interface ISoundsManager
    {
        void Mute();
        void UnMute();
        void SetDefaultAlarmSound(string path);
    }
}
