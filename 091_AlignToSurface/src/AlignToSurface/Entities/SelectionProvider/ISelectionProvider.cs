namespace AlignToSurface.Entities.SelectionProvider
{
    using System.Collections.Generic;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;

    /// <summary>
    /// Lets the user choose the hosts, then aligns the elements to them.
    /// </summary>
    public interface ISelectionProvider
    {
        void Start(UIApplication uiapp, IList<Element> elements);
    }
}
