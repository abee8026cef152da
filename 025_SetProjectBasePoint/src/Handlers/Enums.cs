namespace SetProjectBasePoint.Handlers
{
    /// <summary>
    /// The requests that the modeless window and the modes queue for the external event handler.
    /// </summary>
    public enum RequestId
    {
        None,
        Wait,
        SetProjectBasePoint,
        LocPostCommand,
        MainMode,
        RepairMode,
        StateBeforeCmd,
        StateAfterCmd,
        StateAfterCmdCnv,
        ConvertCoordsysMode,
        RefPickPointsMode,
        RefPickPointsModePointCloud,
        RefPlaceCoordSys,
        RefPlaceCoordSysPointCloud,
        AcquireCoordinatesMode,
        AcquireCoordinateSystemFromLink,
        AcquireNormalCSFromLink,
        AcquireNormalCSFromLinkWithElevation,
        AcquireMultipleCSFromLink,
        AcquireMultipleCSFromLinkWithElevation,
        AfterAcquireMultipleCSFromLink,
        AfterAcquireMultipleForElevationSetting,
        AcquireFromPointCloud,
        AcquireFromPointCloudAndSetElevation,
        PickAquireMode,
        PickAquireModeWithElevation,
        PickAcquireMultipleMode,
        PostableMultipleAquireMode,
        PostableMultipleAquireWithElevationMode,
        HandlerSelectState,
        HandlerSpecifyState,
        HandlerSpecifyStateWithFilter,
        HandlerAcquireStateVersionZeroEnabled,
        HandlerAcquireStateVersionZeroDisabled,
        HandlerAcquireStateVersionTwoEnabled,
        HandlerAcquireStateVersionTwoDisabled,
        HandlerConvertSharedCoordinatesToInternal,
        RevitAPI,
        WPF
    }

    /// <summary>
    /// What the current run sets: the local base point, only its elevation, or the window alone.
    /// </summary>
    public enum GlobalType
    {
        Local,
        Elevation,
        Standalone
    }

    public enum CountChanged
    {
        NoCountChanged
    }

    public enum DoubleEscNeeded
    {
        Used
    }

    public enum IsPointPicked
    {
        Unpicked,
        Yes
    }

    public enum IsRedXButtonPressed
    {
        Unpressed,
        Yes
    }

    public enum NeedToChangeElevationInFamilies
    {
        No,
        YES
    }
}
