using Autodesk.Revit.UI;

namespace RevitFloorHoleCaps.Entities.Selection
{
    /// <summary>
    /// Makes the selector of a document.
    /// </summary>
    internal interface IDocumentSelectorPrototype
    {
        IDocumentSelector Create(UIDocument uiDocument);
    }
}
