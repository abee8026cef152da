/// <summary>
/// The stored zoom state of an open plan view.
/// </summary>
internal class ViewPlanInfo : ViewInfo
{
}
