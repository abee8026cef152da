namespace CurbRampCreator.Params
{
    /// <summary>
    /// The names of the adaptive points of the curb ramp families. Their texts are not shipped, so
    /// each name stands as its own text.
    /// </summary>
    public static class ParametersMy
    {
        public const string ABRSIde_LeftDownMedian = nameof(ABRSIde_LeftDownMedian);
        public const string ABRSIde_LeftUpMedian = nameof(ABRSIde_LeftUpMedian);
        public const string ABRSIdeLeft_DownPointPartName = nameof(ABRSIdeLeft_DownPointPartName);
        public const string ABRSIdeLeft_UpPointPartName = nameof(ABRSIdeLeft_UpPointPartName);
        public const string ABRSIdeRight_DownPointPartName = nameof(ABRSIdeRight_DownPointPartName);
        public const string ABRSIdeRight_UpPointPartName = nameof(ABRSIdeRight_UpPointPartName);
        public const string APMBRSIdeLeft_DownPointName = nameof(APMBRSIdeLeft_DownPointName);
        public const string APMBRSIdeLeft_PointName = nameof(APMBRSIdeLeft_PointName);
        public const string APMBRSIdeLeftCurve_PointName = nameof(APMBRSIdeLeftCurve_PointName);
        public const string APMBRSIdeRight_DownPointName = nameof(APMBRSIdeRight_DownPointName);
        public const string APMBRSIdeRight_PointName = nameof(APMBRSIdeRight_PointName);
        public const string APMBRSIdeRightCurve_PointName = nameof(APMBRSIdeRightCurve_PointName);
    }
}
