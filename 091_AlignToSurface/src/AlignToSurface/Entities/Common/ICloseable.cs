namespace AlignToSurface.Entities.Common
{
    /// <summary>
    /// A window that the view model's commands close.
    /// </summary>
    public interface ICloseable
    {
        void Close();
    }
}
