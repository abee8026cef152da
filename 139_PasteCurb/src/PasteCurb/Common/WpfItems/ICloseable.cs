namespace PasteCurb.Common.WpfItems
{
    /// <summary>
    /// A window that a view model's command can close.
    /// </summary>
    public interface ICloseable
    {
        void Close();
    }
}
