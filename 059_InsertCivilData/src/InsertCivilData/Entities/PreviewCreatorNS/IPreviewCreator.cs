/*
 * Declares a preview whose Init returns a WPF UserControl for a UIApplication. Other members set
 * the visible element ids and the display style. Dispose is declared on the interface itself
 * rather than through IDisposable.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Windows.Controls;


namespace InsertCivilData.Entities.PreviewCreatorNS
{
    internal interface IPreviewCreator
    {
        UserControl Init(UIApplication uiApplication);
        void SetVisibleElementIds(IList<ElementId> ids);
        void Dispose();
        void SetCurrentDisplayStyle(DisplayStyle displayStyle);
    }
}
