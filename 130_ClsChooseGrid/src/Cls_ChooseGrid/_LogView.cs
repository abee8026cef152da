namespace Cls_ChooseGrid
{
	/// <summary>The log's texts, which the first commit holds under hidden names only: each is its name as text.</summary>
	internal static class _LogView
	{
		internal static readonly string b31 = nameof(b31);
	}
}
