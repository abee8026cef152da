namespace UltimateTopographyEditTool.Startup
{
    /// <summary>
    /// Keys of the tool's own texts that TextResourceExtractor gives.
    /// </summary>
    internal enum Languages
    {
        ReportAboutError
    }
}
