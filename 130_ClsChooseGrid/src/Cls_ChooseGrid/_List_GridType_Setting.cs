namespace Cls_ChooseGrid
{
	/// <summary>The grid-type list's log texts, which the first commit holds under hidden names only: each is its name as text.</summary>
	internal static class _List_GridType_Setting
	{
		internal static readonly string g01 = nameof(g01);

		internal static readonly string g02 = nameof(g02);

		internal static readonly string J15 = nameof(J15);
	}
}
