namespace AssemblyContentParameterSettings.AssemblyContentParameterWPF
{
    /// <summary>
    /// A window that can be closed from outside.
    /// </summary>
    public interface ICloseable
    {
        void Close();
    }
}
