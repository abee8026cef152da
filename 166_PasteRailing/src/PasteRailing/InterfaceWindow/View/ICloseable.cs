namespace PasteRailing.InterfaceWindow.View
{
    /// <summary>
    /// Lets the view model close its window (the OK and Cancel commands) without knowing the window type.
    /// </summary>
    public interface ICloseable
    {
        void Close();
    }
}
