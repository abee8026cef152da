namespace AlignToSurface.Entities.View
{
    using Autodesk.Revit.UI;

    /// <summary>
    /// The window of the offset and the selection mode.
    /// </summary>
    public interface ISelectionView
    {
        void Show(UIApplication uiapp);
    }
}
