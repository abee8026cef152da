using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps
{
    /// <summary>
    /// Keeps the caps' side offset with a document.
    /// </summary>
    internal interface SideOffsetSettingsFactory
    {
        void Store(Document document, SideOffsetSettings settings);

        /// <summary>
        /// The stored side offset, or the default when the document holds none.
        /// </summary>
        SideOffsetSettings Retreive(Document document);
    }
}
