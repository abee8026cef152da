namespace prjImportTopo
{
	/// <summary>
	/// The kinds of import that clImportTopo runs: a toposolid (h, hosts from 2024), a topography
	/// surface (i, earlier hosts) or family instances at the points (j).
	/// </summary>
	public static class w
	{
		public const string h = "TopographyDirect";

		public const string i = "Topography";

		public const string j = "Points";
	}
}
