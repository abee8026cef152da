namespace SetProjectBasePoint.ProjectBasePoint
{
    /// <summary>
    /// What MainBL.GetActiveSiteLocation found in the project's coordinate system definition.
    /// </summary>
    public enum KResultOfReadingProject : byte
    {
        SiteLocationNotFound,
        CurrentSystemFound,
        SystemDoesntFound
    }
}
