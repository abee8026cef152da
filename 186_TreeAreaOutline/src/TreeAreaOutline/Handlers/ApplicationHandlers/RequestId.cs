namespace TreeAreaOutline.Handlers.ApplicationHandlers
{
    /// <summary>
    /// The task the request handler runs next: a pick round (plants and assemblies, or filled regions), the type change, or the outlines' creation or edit.
    /// </summary>
    public enum RequestId
    {
        None,
        PickElements,
        PickFillRegions,
        EditFillRegionType,
        WorkWithFilledRegions
    }
}
