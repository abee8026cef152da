namespace ColorAnalyseCommonSchemas.Entities.PressKeyNS
{
    /// <summary>
    /// Presses keys for the user, to end the host's pick that waits behind the analysis windows.
    /// </summary>
    public interface IPressKey
    {
        void Esc();
    }
}
