/*
 * Contract that builds a WPF UserControl from a UIApplication and is then given the element ids
 * and the Revit DisplayStyle to show. Dispose is declared here as a plain member, not through
 * IDisposable.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Windows.Controls;

namespace InsertCivilData.Entities.PreviewCreatorNS
{
    internal interface IPreviewCreator
    {
        /// <summary>
        /// Init hands back the UserControl, so the caller places it in its own UI.
        /// </summary>
        UserControl Init(UIApplication uiApplication);
        void SetVisibleElementIds(IList<ElementId> ids);
        void Dispose();
        void SetCurrentDisplayStyle(DisplayStyle displayStyle);
    }
}
