namespace SnapSketchPlan.Entities.MultilangManagerNS
{
    /// <summary>
    /// The keys of the snap tool's texts; the language file names each by its enum name.
    /// </summary>
    internal enum MultiLangKey
    {
        FilterSelectPointText,
        TransactCreateSketchPlaneText,
        TransactCreateVerticalSketchPlaneText,
        TransactGrSnapWorkPlaneText,
        TransactRestoreWorkPlaneText,
        LbWorkplaneElevation,
        LbElevationBase,
        ElTypeProjectBasePoint,
        ElTypeSurveyPoint,
        ElTypeInternalOrigin,
        ElTypeRelativeToSurface,
        GroupNameLevels,
        GroupNameAbsolute
    }
}
