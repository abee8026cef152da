namespace UltimateTopographyEditTool
{
    /// <summary>
    /// The height difference under which a picked ray counts as parallel to the work plane, as
    /// 041's surface region borders manager has it.
    /// </summary>
    internal static class MyTolerance
    {
        public const double MyGeometryTolerance = 0.0001;
    }
}
