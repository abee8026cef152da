/*
 * Localizer built around an English text table keyed by MultiLangKey, which maps each interface
 * key to the caption, button, group-box, radio-button or message text shown for it; the _multiLan
 * field is kept next to the table.
 */
using System.Collections.Generic;
using ExportLandXmlIoC.Entities.MultilangManagerNS;

internal sealed partial class MultiLangConverter : ILocalizer
{
    private MultiLan _multiLan;

    /// <summary>
    /// Each key may appear only once: the collection initializer calls Add, so a repeated key
    /// throws when an instance is built. The transaction keys map to identifier-like strings, not
    /// sentences. A key that is missing here has no English text in this table.
    /// </summary>
    private readonly Dictionary<MultiLangKey, string> transToEng = new()
    {
        {MultiLangKey.BottomText, "Low" },
        {MultiLangKey.BtnCancel, "Cancel" },
        {MultiLangKey.BtnExport, "Export" },
        {MultiLangKey.CaptionExportLandXML, "Export LandXML v1.2"},
        {MultiLangKey.FailedIdsText, "Failed Ids" },
        {MultiLangKey.FilterSelectTopographySurfaces, "Select (one or more) topographies" },
        {MultiLangKey.GbCoordinateSystemBasis, "Coordinate System Basis" },
        {MultiLangKey.GbSelection, "Selection" },
        {MultiLangKey.InHostText, "in host" },
        {MultiLangKey.LbSystemOfMeasurement, "Unit" },
        {MultiLangKey.MsgFollowingElementsFailed, "Export completed with errors" },
        {MultiLangKey.MsgPartiallyCompleted, "Some topographies of the LinkModel were not exported because of the faulty center line. See the information appeared in the window after clicking export button."  },
        {MultiLangKey.MsgSuccessfullyCompleted, "Successfully Completed! All elements were processed." },
        {MultiLangKey.RbProjectInternal, "Project internal" },
        {MultiLangKey.RbShared, "Shared" },
        {MultiLangKey.TdExportCompleted, "Export Complete" },
        {MultiLangKey.TopText, "Top" },        
        {MultiLangKey.TransactExportLandXMLText, "Transact_ExportLandXMLtext"  },
        {MultiLangKey.TransactGrLandXmlSelection, "Transact_GrLandXmlSelection"  },
        {MultiLangKey.RbUseTopSurface, "Use upper surface of topography/slab" },
        {MultiLangKey.RbUseBottomSurface, "Use bottom surface of topography/slab" },
        {MultiLangKey.RbSpecifyFace, "Specify face to export" },
        {MultiLangKey.LbItemsSelected, "Items selected:" },
        {MultiLangKey.NameTopographySurface, "Название поверхности"},
        {MultiLangKey.GbSlabSelectionSettings, "Slab selection settings"},
        {MultiLangKey.LbSelectAlignmentTopographySlab, "Select alignment, topography or slab:"},
    };
}
