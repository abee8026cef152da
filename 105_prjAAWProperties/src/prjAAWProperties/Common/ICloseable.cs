namespace prjAAWProperties.Common
{
    /// <summary>
    /// A window that the view model's commands can close.
    /// </summary>
    public interface ICloseable
    {
        void Close();
    }
}
