namespace PasteCurb.Common.Enumerations
{
    /// <summary>
    /// How traced points become curb curves: arcs and lines fitted by RentaVex, or plain lines.
    /// </summary>
    public enum SimplifyType
    {
        RentaVex,
        Line
    }
}
