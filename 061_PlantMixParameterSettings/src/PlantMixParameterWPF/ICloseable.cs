namespace PlantMixParameterSettings.PlantMixParameterWPF
{
    /// <summary>
    /// A window that can be closed through its view model's commands.
    /// </summary>
    public interface ICloseable
    {
        void Close();
    }
}
