/// <summary>
/// The cloud-to-cloud distance setting that Module1.InitCloudDistance fills: its threshold comes
/// first.
/// </summary>
internal struct c2cdist
{
    internal double Threshold;
}
