/// <summary>
/// Asks the user before an analysis changes the floor plan.
/// </summary>
internal abstract class EditPermissionChecker
{
}
