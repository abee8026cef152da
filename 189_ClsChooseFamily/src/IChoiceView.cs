/// <summary>
/// Declares one member, Refresh, for views that a caller can ask to update.
/// </summary>
internal interface IChoiceView
{
	void Refresh();
}
